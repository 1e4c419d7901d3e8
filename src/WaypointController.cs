/*
 * Moves a point along a list of waypoints at a constant speed. Update must be called each frame
 * and then read through Position and Direction. It holds two lists: the given one and a copy,
 * which is reversed for Reverse. At the end of either list it switches to the other, so Reverse
 * goes back and forth while other behaviours run forward again. A start delay holds the first
 * move. An end delay pauses at each path end and raises the paused and unpaused events. OnceOnly
 * stops after the first end, and Teleport jumps back to the first point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GP.Audio;
using GP.Helpers;
namespace GP
{
    public class WaypointController
    {
        #region Events

        /// <summary>
        /// Both events start with empty delegates, so they can be raised with no subscribers.
        /// </summary>
        public event EventHandler<EventArgs> EventOnPathPaused = delegate { };
        public event EventHandler<EventArgs> EventOnPathUnpaused = delegate { };

        #endregion
        private const float _closeEnoughToWayPoint = 3f;
        private bool _isActive;
        private Vector2 _position;
        private Vector2 _direction;
        private List<Vector2> _waypointsActive;
        /// <summary>
        /// Records which list is active so the switch at a path end knows which list comes next.
        /// </summary>
        private bool _waypointsActiveIsList1;
        private List<Vector2> _waypoints1;
        private List<Vector2> _waypoints2;
        private float _speed;
        private WaypointEndBehaviour _endBehaviour;
        private bool _onceOnlyIsComplete;
        private float _startDelay;
        private float _endDelay;
        private float _endDelayTimer;
        /// <summary>
        /// Makes the first unpaused event fire once, on the first frame after the start delay.
        /// </summary>
        private bool _runOnce;
        /// <summary>
        /// Index into the active list; it is -1 only briefly while lists switch.
        /// </summary>
        private int _currentTargetWaypoint;

        #region Properties

        public bool IsActive
        {
            get { return _isActive; }
        }
        public Vector2 Position
        {
            get { return _position; }
        }
        public Vector2 Direction
        {
            get { return _direction; }
        }
        /// <summary>
        /// A zero component counts as false here and in DirectionTopToBottom.
        /// </summary>
        public bool DirectionLeftToRight
        {
            get
            {
                if (_direction.X > 0)
                {
                    return true;
                }
                return false;
            }
        }
        public bool DirectionTopToBottom
        {
            get
            {
                if (_direction.Y > 0)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

        public WaypointController(Vector2 startPosition, float startDelay,
            List<Vector2> waypoints, float speed, WaypointEndBehaviour endBehaviour, float endDelay)
        {
            _position = startPosition;
            // The caller's list is kept as is. Later changes to it affect the first list but not
            // the copy.
            _waypoints1 = waypoints;
            _waypoints2 = new List<Vector2>(_waypoints1.Count);
            foreach (var item in _waypoints1)
            {
                _waypoints2.Add(item);
            }
            // For waypoints A, B, C, Reverse gives a second list of C, B, A; every other behaviour
            // gets A, B, C again.
            if (endBehaviour == WaypointEndBehaviour.Reverse)
            {
                _waypoints2.Reverse();
            }
            _speed = speed;
            _endBehaviour = endBehaviour;
            _startDelay = startDelay;
            _endDelay = endDelay;
            _endDelayTimer = 0f;

            _isActive = true;
            _waypointsActive = _waypoints1;
            _waypointsActiveIsList1 = true;
        }
        public void Update(float elapsedTime)
        {
            if (!_isActive)
            {
                return;
            }
            // With a 0.5 s delay and 0.2 s frames, the delay falls to 0.3, 0.1 and then -0.1,
            // returning each time. Movement begins on the following frame.
            if (_startDelay > 0)
            {
                _startDelay -= elapsedTime;
                return;
            }
            if (!_runOnce)
            {
                OnPathUnpaused();
                _runOnce = true;
            }

            // No movement happens during an end pause. The unpaused event fires on the frame the
            // timer runs out, and motion resumes on the next frame.
            if (_endDelayTimer > 0)
            {
                _endDelayTimer -= elapsedTime;
                if (_endDelayTimer <= 0f)
                {
                    OnPathUnpaused();
                }
                return;
            }
            // An empty waypoint list throws here.
            Vector2 targetWayPoint = _waypointsActive[_currentTargetWaypoint];
            if (Vector2.Distance(_position, targetWayPoint) > _closeEnoughToWayPoint && !_onceOnlyIsComplete)
            {
                _direction = targetWayPoint - _position;
                _direction.Normalize();
                // Each step is the smaller of speed × elapsed time and the remaining distance. At
                // speed 100 with a 0.016 s frame, the step is 1.6 units.
                Vector2 velocity = _direction * Math.Min(_speed * elapsedTime, Vector2.Distance(_position, targetWayPoint));
                _position += velocity;
            }
            // A point counts as reached within 3 units. A step never goes past the point, so a fast
            // mover stops on it.
            if (Vector2.Distance(_position, targetWayPoint) <= _closeEnoughToWayPoint)
            {
                // On reaching the last point, lists are switched and the index set to -1, so the
                // increment below makes it 0. With Reverse and A, B, C, reaching C makes C, B, A
                // active with C as the target. C is already within reach, so the next Update moves
                // on toward B.
                if (_currentTargetWaypoint + 1 == _waypointsActive.Count)
                {
                    if (_waypointsActiveIsList1)
                    {
                        _waypointsActive = _waypoints2;
                        _currentTargetWaypoint = -1;
                        _waypointsActiveIsList1 = false;
                    }
                    else
                    {
                        _waypointsActive = _waypoints1;
                        _currentTargetWaypoint = -1;
                        _waypointsActiveIsList1 = true;
                    }

                    /*Reset the end of the path*/
                    if (_endDelay > 0)
                    {
                        _endDelayTimer = _endDelay;
                        OnPathPaused();
                    }

                    // After this flag is set, Update no longer moves the position.
                    if (_endBehaviour == WaypointEndBehaviour.OnceOnly)
                    {
                        _onceOnlyIsComplete = true;
                    }
                }
                _currentTargetWaypoint++;
                // With Teleport, wrapping to index 0 snaps the position onto the first point of
                // the newly active list. That list is an unreversed copy, so the path restarts
                // from its start. The jump happens at once, even when an end pause then follows.
                if (_endBehaviour == WaypointEndBehaviour.Teleport)
                {
                    if (_currentTargetWaypoint == 0)
                    {
                        _position = _waypointsActive[0];
                    }
                }
            }
        }

        protected virtual void OnPathPaused()
        {
            // Both events are raised with a null sender. The methods are virtual so subclasses can
            // change how the events are raised.
            EventOnPathPaused(null, EventArgs.Empty);
        }
        protected virtual void OnPathUnpaused()
        {
            EventOnPathUnpaused(null, EventArgs.Empty);
        }
    }
}
