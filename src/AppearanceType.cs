namespace GP
{
    /// <summary>
    /// The type of effect to use for block/sprite appearance.
    /// </summary>
    public enum AppearanceType
    {
        /// <summary>
        /// How a block or sprite appears: instantly, by fading, or by bouncing.
        /// </summary>
        None,
        SimpleFade,
        Bounce
    }
}
