/*
 * Stores per-player left and right vibration strengths, which SetRumble sets and Update winds down
 * each frame before sending them to the gamepad. SetRumble only stores the values, so Update must
 * keep being called for the vibration to start and to stop.
 */
namespace GP
{
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

    class RumbleManager
    {
        private PlayerIndex _playerIndex;
        private Vector2 _rumbleValue = Vector2.Zero;

        public RumbleManager(PlayerIndex playerIndex)
        {
            this._playerIndex = playerIndex;
        }

        /// <summary>
        /// Updates the rumble values back to zero.
        /// </summary>
        public void Update(float elapsedTime)
        {
            // Left
            if (this._rumbleValue.X > 0.0f)
            {
                // Each motor decays linearly at one unit per second, so a value of 0.5 stops after
                // 0.5 s; it is clamped at zero rather than going negative.
                this._rumbleValue.X -= elapsedTime;
                if (this._rumbleValue.X < 0)
                    this._rumbleValue.X = 0.0f;
            }

            // Right
            if (this._rumbleValue.Y > 0.0f)
            {
                this._rumbleValue.Y -= elapsedTime;
                if (this._rumbleValue.Y < 0)
                    this._rumbleValue.Y = 0.0f;
            }

            // Apply
            GamePad.SetVibration(this._playerIndex, this._rumbleValue.X, this._rumbleValue.Y);
        }

        public float Left { get { return this._rumbleValue.X; } }
        public float Right { get { return this._rumbleValue.Y; } }

        public void SetRumble(float LeftMotor, float RightMotor)
        {
            // Values are stored as given, with no clamping, and negative values skip the decay
            // branches.
            this._rumbleValue.X = LeftMotor;
            this._rumbleValue.Y = RightMotor;
        }
    }
}
