namespace GP
{
    /// <summary>
    /// Cursor mode - regular cursor, rope or slingshot.
    /// </summary>
    public enum CursorMode
    {
        /// <summary>
        /// What pointer input does: plain cursor, rope or slingshot.
        /// </summary>
        Cursor,
        Rope,
        Slingshot
    }
}
