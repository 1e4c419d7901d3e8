namespace GP
{
    /// <summary>
    /// The overall difficulty level of the game, determines which levels are unlocked.
    /// </summary>
    public enum DifficultySetting
    {
        /// <summary>
        /// Picks which levels must be completed to unlock others, from fewest (Easy) to all (Hard).
        /// </summary>
        Easy, //completing each LevelGroup - only count BonusRating4Stars levels (listed in the comments)
        Medium, //completing each LevelGroup (each LevelGroup has several levels in it)
        Hard //everything - both BonusRating4Stars bonus levels and regular levels
    }
}
