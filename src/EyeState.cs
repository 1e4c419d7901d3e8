namespace GP
{
    /// <summary>
    /// Eyes and direction of gerbil/object - either straight ahead or tracking a point.
    /// </summary>
    public enum EyeState
    {
        /// <summary>
        /// Either the eyes follow a target chosen by EyeStateTracking or look straight ahead.
        /// </summary>
        Tracking,
        Centered
    }
    /// <summary>
    /// Target gerbil's eyes are tracking, if tracking is the EyeState.
    /// </summary>
    public enum EyeStateTracking
    {
        //levels/modes where these states apply:
        //Cursor - in NormalPlay mode, Shapes mode
        //RopeConnectionPoint - in RopePlay mode

        //can track one of these 4 locations or nothing (look straight ahead)
        Cursor,
        /// <summary>
        /// Nothing means no target, which gives the same straight-ahead look as Centered.
        /// </summary>
        RopeConnectionPoint,
        Bomb,
        ThresholdLine, //line that triggers level complete, player must push a block above this line
        Nothing  //creates straight-ahead eyes (centered), no tracking
    }
}
