#region File Description
//-----------------------------------------------------------------------------
// SoundItem.cs
//
// SoundItem is for use with the GP.Audio.SoundManager.  Create one SoundItem
// for each individual SoundEffect and use the SoundManager to instantiate &
// refer to it.
//
// Gerbil Physics
//-----------------------------------------------------------------------------
#endregion

using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;


namespace GP.Audio
{
    /// <summary>
    /// SoundItem is for use with the GP.Audio.SoundManager.  Create one SoundItem
    /// for each individual SoundEffect and use the SoundManager to instantiate &
    /// refer to it.  
    /// 
    /// Temporal restriction & Instance restriction & Probability are implemented in 
    /// the SoundManager class.
    /// </summary>
    public class SoundItem
    {
        /// <summary>
        /// SoundEffects is a list of SoundEffect objects.  If this item has multiple sounds
        /// (optional) it will pick one at random when triggered.  Used for instance for
        /// footsteps.
        /// </summary>
        public List<SoundEffect> SoundEffects;

        /// <summary>
        /// PitchVariance is set 0 to 4.  0.2 will cause a variety of pitches from -0.2 to
        /// +0.2.  NOTE: it does NOT retain duration of the sound!  A high pitch with create
        /// a shorter sound, a lower pitch longer.
        /// </summary>
        public float PitchVariance;


        //temporal restriction
        //if we have this set to anything higher than 0, our sound will not be played
        //having been played within the last this number of seconds.  i.e. <1 setting
        //means the same sound cant be played on top of itself within this time frame.
        public float MaxSoundsPerSecond;

        /// <summary>
        /// Kept as a fraction from 0 to 1, and the constructor sets it to 1 instead of leaving the
        /// 0f field default.
        /// </summary>
        public float
            ProbabilityOfPlayingAtAll;
        //probability
        //this number, a percentage between 0f and 1f, means if set to for instance 0.8f
        //this sound has an 80% chance of playing, 20% chance of being trashed before any other
        //temporal or instance restrictions!

        public SoundItem()
        {
            //reserve memory space for 4 items, if we exceed then pushing back more is not
            //that expensive anyways
            SoundEffects = new List<SoundEffect>(4);

            // A float field starts at 0f, which under the meaning given for this field would leave
            // the item no chance to play. Setting 1 makes a new item eligible every time it is
            // triggered.
            ProbabilityOfPlayingAtAll = 1;
        }
    }
}
