namespace GP
{
    /// <summary>
    /// Expression of the gerbil head. The expression looks more like a happy or sad reaction, 
    /// the state is the fright response to different objects/healthpoints.
    /// </summary>
    public enum ExpressionState
    {
        /// <summary>
        /// Member order gives each value the number written beside it; insert new members only at
        /// the end to keep those numbers.
        /// </summary>
        None,

        //1 
        Idle,

        //2
        FearOfBomb,

        //3
        HappyDueToFlying,

        //4
        HappyDueToBelowThreshold,

        //5
        CuriousDueToRope,

        //6
        FearDueToFalling,

        //7
        HappyDueToLevelComplete,

        //8
        SadDueToLevelFailed,

        //9 
        AlarmedDueToHit,




        //SPECIAL SET -- idle is back to normal behaviour

        //10 
        SpriteIdle,

        //11
        SpriteFail,

        //12
        SpriteGold,

        //13
        SpriteSilver,

        //14
        SpriteBronze,

        //15
        SpriteScratchIdle,

        //16
        SpriteScratchFail,



        //17
        SpriteSilverMouthIdle,  //watermelon
        
        //18
        SpriteSilverMouthMoving, //watermelon

        //19
        FloraPenguinIdle,

        //20
        FloraPenguinMoving,
        
        //21
        FloraHeavenPenguinIdle,

        //22
        FloraHeavenPenguinMoving,
           

     

    }
}
