using System.Collections.Generic;

namespace GP
{
    /// <summary>
    /// The sprite-sheet frames of one expression change and how the AnimationController plays
    /// them.
    /// </summary>
    public class AnimationStrip
    {
        private List<string> _frames;
        private float _timePerFrame;
        private int _cycleCount;
        private bool _infiniteRepeats;

        /// <summary>
        /// Sprite-sheet entry names, shown in order.
        /// </summary>
        public List<string> Frames { get { return _frames; } }
        public float TimePerFrame { get { return _timePerFrame; } }
        /// <summary>
        /// Times the frames play before the actor goes back to its expression image. It must be at
        /// least 1, also for a strip that repeats forever.
        /// </summary>
        public int CycleCount { get { return _cycleCount; } }
        public bool InfiniteRepeats { get { return _infiniteRepeats; } }

        public AnimationStrip(List<string> frames, float timePerFrame, int cycleCount, bool infiniteRepeats)
        {
            _frames = frames;
            _timePerFrame = timePerFrame;
            _cycleCount = cycleCount;
            _infiniteRepeats = infiniteRepeats;
        }
    }
}
