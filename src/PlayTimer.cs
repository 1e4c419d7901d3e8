using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GP
{
    /// <summary>
    /// The level clock on the HUD. It counts while IsRunning and draws its time centred on its
    /// position, faded in and out by its appearance.
    /// </summary>
    public class PlayTimer : Actor
    {
        #region Declarations

        /// <summary>
        /// The longest time the clock can show, 99:59:59.9. Reaching it times the level out.
        /// </summary>
        private const float _timeLimit = 359999.9f;

        private float _time;
        private bool _isRunning;

        /// <summary>
        /// Static, so it is raised with a null sender; GameplayScreen fails the level on it.
        /// </summary>
        public static event EventHandler<EventArgs> EventOnLevelTimedOut = delegate { };

        #endregion

        #region Properties

        public bool IsRunning
        {
            get { return _isRunning; }
            set { _isRunning = value; }
        }

        /// <summary>
        /// The time rounded to the tenth shown on screen, so the saved time is the one the player
        /// saw.
        /// </summary>
        public float PlayTimeDisplayStringAsFloat
        {
            get { return (float)(Math.Round(_time * 10.0) / 10.0); }
        }

        #endregion

        public PlayTimer(Vector2 position, GameplayScreen gameplayScreen, ScreenManager screenManager)
            : base(position, null, gameplayScreen, screenManager)
        {
            _supportsDrawing = true;
        }

        public override void OnHitByBombStrongly()
        {
        }

        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);

            if (!_isRunning)
            {
                return;
            }

            _time += elapsedTime;
            if (_time >= _timeLimit)
            {
                _time = _timeLimit;
                _isRunning = false;
                EventOnLevelTimedOut(null, EventArgs.Empty);
            }
        }

        public override void Draw(float elapsedTime, SpriteBatch spriteBatch, SpriteFont spriteFont, byte drawAlpha)
        {
            Color color = Color.Wheat;
            color.A = (byte)(drawAlpha * _appearanceController.Alpha);

            string text = PlayTimeDisplayStringAsFloat.ToTimeStringHHMMSSs();
            spriteBatch.DrawString(spriteFont, text, _position, color, 0f, spriteFont.MeasureString(text) / 2f,
                1f, SpriteEffects.None, 0);
        }
    }
}
