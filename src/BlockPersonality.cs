namespace GP
{
    /// <summary>
    /// Block types, meant for LevelData serialization.
    /// </summary>
    public enum BlockPersonality
    {
        //  0
        FailureGerbil,
        // The red gerbil that fails the level when hit: Block and GameplayScreen name it so
        Enemy = FailureGerbil,
        RedFailure = FailureGerbil,
        
        //  1
        Gerbil,

        //  2
        IronGerbil,

        //  3
        Letter,

        //  4
        Plank,

        //  5
        Flipper
    }
}
