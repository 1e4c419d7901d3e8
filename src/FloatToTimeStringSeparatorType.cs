namespace GP
{
    /// <summary>
    /// Separator type for displaying time as a string on a label.
    /// </summary>
    public enum FloatToTimeStringSeparatorType
    {
        /// <summary>
        /// Which separator goes between the parts of a time shown as text.
        /// </summary>
        Colon,
        Letter,
        Space
    }
}
