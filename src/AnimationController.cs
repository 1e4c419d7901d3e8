/*
 * Plays one animation strip for an actor. Trigger looks up the strip for an expression change and
 * resets the frame, time and cycle counters. Update then spends elapsed time against those
 * counters. While a strip plays, the actor's image-dirty flag is held false; once the cycles run
 * out, the controller goes inactive and sets the flag true.
 */
namespace GP
{
    public class AnimationController
    {
        string _currentAnimationFrameImageName;
        public string CurrentAnimationFrameImageName { get { return _currentAnimationFrameImageName; } }

        bool _isActive;
        public bool IsActive { get { return _isActive; } }
        AnimationRepository _animationRepository;
        AnimationStrip _animationStrip;
        Actor _actor;
        float _totalTimePerFrame, _remainingTimeForThisFrame;
        int _totalFrames, _remainingFramesForThisCycle;
        int _totalCycles, _remainingCycles;

        public AnimationController(AnimationRepository animationRepository, Actor actor)
        {
            _animationRepository = animationRepository;
            _actor = actor;
        }

        public void Trigger(ExpressionState stateFrom, ExpressionState stateTo, string imageColorString, string imageConfigString)
        {
            _animationStrip = _animationRepository.GetAnimationStrip(stateFrom, stateTo, imageColorString, imageConfigString);
            // No strip exists for this transition, so the controller stays inactive and leaves the
            // actor's image flagged clean.
            if (_animationStrip == null)
            {
                _isActive = false;
                _actor.ActorImageIsDirty = false;
                return;
            }

            //kick off the animation
            _isActive = true;
            _actor.ActorImageIsDirty = false;
            _currentAnimationFrameImageName = _animationStrip.Frames[0];
            _totalTimePerFrame = _animationStrip.TimePerFrame;
            _totalFrames = _animationStrip.Frames.Count;
            _totalCycles = _animationStrip.CycleCount;
            _remainingTimeForThisFrame = _totalTimePerFrame;
            _remainingCycles = _totalCycles;
            _remainingFramesForThisCycle = _totalFrames;
        }



        public void Update(float elapsedTime)
        {
            if (!_isActive)
                return;

            // At most one frame step happens per Update. Any overshoot past zero is dropped when
            // the timer is reset below.
            _remainingTimeForThisFrame -= elapsedTime;
            if (_remainingTimeForThisFrame < 0f)
            {
                _remainingFramesForThisCycle--;
                if (_remainingFramesForThisCycle < 0)
                {
                    // Infinite strips never spend cycles, so with a positive CycleCount they never
                    // finish on their own.
                    if (!_animationStrip.InfiniteRepeats)
                        _remainingCycles--;

                    _remainingFramesForThisCycle = _totalFrames;
                }
                else
                {
                    // Counts frames down to an index. With 3 frames, successive expiries leave
                    // remaining at 2, 1 and 0 and pick indices 0, 1 and 2. The next expiry drops
                    // it to -1 and wraps the cycle, and the last frame stays shown.
                    int index = _totalFrames - 1 - _remainingFramesForThisCycle;
                    _currentAnimationFrameImageName = _animationStrip.Frames[index];
                }
                _remainingTimeForThisFrame = _totalTimePerFrame;
            }

            // This is checked on every call, so a strip whose CycleCount is zero or less ends on
            // its first Update.
            if (_remainingCycles <= 0)
            {
                _isActive = false;
                _actor.ActorImageIsDirty = true;
            }
        }
    }
}
