using System.Collections.Generic;

namespace GP
{
    /// <summary>
    /// The animation strips of the expression changes that animate. A strip is found by the state
    /// changed from and the image name of the state changed to; its frames are that image name
    /// followed by "_01", "_02" and so on.
    /// </summary>
    public class AnimationRepository
    {
        private Dictionary<string, AnimationStrip> _animationStrips;

        public void Initialise()
        {
            _animationStrips = new Dictionary<string, AnimationStrip>();
        }

        public void LoadContent()
        {
            // Penguins walk and heaven penguins flap while their state is Moving.
            AddAnimationStrip(ExpressionState.FloraPenguinIdle, ExpressionState.FloraPenguinMoving, null, null, 2, 0.2f, 1, true);
            AddAnimationStrip(ExpressionState.FloraHeavenPenguinIdle, ExpressionState.FloraHeavenPenguinMoving, null, null, 2, 0.25f, 1, true);
            // The level-end sprites: the silver gerbil's mouth talks, the failed gerbil scratches
            // its head three times.
            AddAnimationStrip(ExpressionState.SpriteSilverMouthIdle, ExpressionState.SpriteSilverMouthMoving, null, null, 2, 0.15f, 1, true);
            AddAnimationStrip(ExpressionState.SpriteScratchIdle, ExpressionState.SpriteScratchFail, null, null, 2, 0.15f, 3, false);
            // Red gerbils flash like a siren when a failure block is hit (Block.FailureCollisionHappened).
            AddAnimationStrip(ExpressionState.Idle, ExpressionState.AlarmedDueToHit, "Red", "1x1", 2, 0.15f, 3, false);
            AddAnimationStrip(ExpressionState.Idle, ExpressionState.AlarmedDueToHit, "Red", "Pyramid", 2, 0.15f, 3, false);
        }

        /// <summary>
        /// Returns null when the change has no animation.
        /// </summary>
        public AnimationStrip GetAnimationStrip(ExpressionState stateFrom, ExpressionState stateTo, string imageColorString, string imageConfigString)
        {
            AnimationStrip animationStrip;
            _animationStrips.TryGetValue(stateFrom + ">" + GetImageName(stateTo, imageColorString, imageConfigString), out animationStrip);
            return animationStrip;
        }

        private void AddAnimationStrip(ExpressionState stateFrom, ExpressionState stateTo, string imageColorString, string imageConfigString,
            int frameCount, float timePerFrame, int cycleCount, bool infiniteRepeats)
        {
            string imageName = GetImageName(stateTo, imageColorString, imageConfigString);
            List<string> frames = new List<string>(frameCount);
            for (int i = 1; i <= frameCount; i++)
                frames.Add(imageName + "_" + i.ToString("00"));
            _animationStrips.Add(stateFrom + ">" + imageName, new AnimationStrip(frames, timePerFrame, cycleCount, infiniteRepeats));
        }

        /// <summary>
        /// The sprite-sheet name of a state's image as Actor composes it: every "NxM" config uses
        /// the "1x1" image.
        /// </summary>
        private static string GetImageName(ExpressionState state, string imageColorString, string imageConfigString)
        {
            if (imageConfigString != null && imageConfigString.Substring(1, 1) == "x")
                imageConfigString = "1x1";
            return imageColorString + state.ToTextureString() + imageConfigString;
        }
    }
}
