/*
 * Keeps two snapshots of one gamepad, the previous and the current. Update rolls them forward by
 * polling the pad chosen by Index. Positions are read from the current snapshot. Velocities and
 * button edges come from comparing the two snapshots. Before the first Update, both snapshots hold
 * default GamePadState values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GP
{
    public class CameraInputHelper
    {
        private GamePadState _lastGamepadState;
        private GamePadState _currentGamepadState;
        private PlayerIndex _index;

        /// <summary>
        /// Becomes true on the first Update. Until then, changing Index does not poll the pad.
        /// </summary>
        bool refreshData = false;

        public void Update()
        {
            if (!refreshData)
            {
                refreshData = true;
            }

            // The current snapshot is shifted before polling, so the previous one is always
            // exactly one Update old, which the velocity and button checks rely on.
            _lastGamepadState = _currentGamepadState;
            _currentGamepadState = GamePad.GetState(_index);
        }

        #region Properties

        public GamePadState LastGamepadState
        {
            get { return _lastGamepadState; }
        }

        public GamePadState CurrentGamepadState
        {
            get { return _currentGamepadState; }
        }

        public PlayerIndex Index
        {
            get { return _index; }
            set
            {
                _index = value;
                if (refreshData)
                {
                    // Polling twice fills both snapshots from the new pad, so the next velocity or
                    // press check never compares two different controllers.
                    Update();
                    Update();
                }
            }
        }

        #endregion

        #region Thumbsticks

        public Vector2 LeftStickPosition
        {
            get
            {
                // XNA reports stick Y as positive when pushed up, so negating it gives
                // screen-style coordinates where down is positive.
                return new Vector2(_currentGamepadState.ThumbSticks.Left.X,
                                    _currentGamepadState.ThumbSticks.Left.Y * -1);
            }
        }

        public Vector2 RightStickPosition
        {
            get
            {
                return new Vector2(_currentGamepadState.ThumbSticks.Right.X,
                                    _currentGamepadState.ThumbSticks.Right.Y * -1);
            }
        }

        // Velocity is the distance the thumbstick has moved
        // from the last frame to the current frame.

        public Vector2 LeftStickVelocity
        {
            get
            {
                // This is the change per Update, not per second. For example, X going from 0.2 to
                // 0.5 between calls gives 0.3.
                Vector2 stickMovement = _currentGamepadState.ThumbSticks.Left - _lastGamepadState.ThumbSticks.Left;
                return new Vector2(stickMovement.X, -stickMovement.Y);
            }
        }

        public Vector2 RightStickVelocity
        {
            get
            {
                Vector2 stickMovement = _currentGamepadState.ThumbSticks.Right - _lastGamepadState.ThumbSticks.Right;
                return new Vector2(stickMovement.X, -stickMovement.Y);
            }
        }

        #endregion

        #region Triggers

        public float LeftTriggerPosition
        {
            get { return _currentGamepadState.Triggers.Left; }
        }

        public float RightTriggerPosition
        {
            get { return _currentGamepadState.Triggers.Right; }
        }

        // Velocity is the distance the trigger has moved
        // from the last frame to the current frame.

        public float LeftTriggerVelocity
        {
            // Triggers range from 0 to 1, so this lies between -1 and 1 and is positive while the
            // trigger is being pressed further.
            get { return _currentGamepadState.Triggers.Left - _lastGamepadState.Triggers.Left; }
        }

        public float RightTriggerVelocity
        {
            get { return _currentGamepadState.Triggers.Right - _lastGamepadState.Triggers.Right; }
        }

        #endregion

        #region Buttons

        public bool ExitRequested
        {
            // IsCurPress needs the button down in both snapshots, so this only turns true on the
            // second consecutive Update where Back and Start are both held.
            get { return IsCurPress(Buttons.Back) && IsCurPress(Buttons.Start); }
        }

        public bool IsNewPress(Buttons button)
        {
            // True only on the single Update where the button goes from up to down.
            return (_lastGamepadState.IsButtonUp(button) &&
                _currentGamepadState.IsButtonDown(button));
        }

        public bool IsCurPress(Buttons button)
        {
            return (_lastGamepadState.IsButtonDown(button) &&
                _currentGamepadState.IsButtonDown(button));
        }

        public bool IsOldPress(Buttons button)
        {
            return (_lastGamepadState.IsButtonDown(button) &&
                _currentGamepadState.IsButtonUp(button));
        }

        #endregion

    }
}
