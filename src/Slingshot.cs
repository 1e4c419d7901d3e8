using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GP
{
    /// <summary>
    /// The band pulled back from an actor while the slingshot button is held. The pull point is
    /// the cursor, moved further by the stick; the launch goes the opposite way.
    /// </summary>
    public class Slingshot
    {
        #region Declarations

        /// <summary>
        /// A pull of this length (world units) gives full power.
        /// </summary>
        private const float _maximumPull = 150f;

        private static Texture2D _pouchTexture;

        private GameplayScreen _gameplayScreen;
        private ScreenManager _screenManager;
        private Vector2 _actorPosition;
        private Vector2 _endWorldPoint;
        private Vector2 _pullPoint;
        private float _power;
        private Vector2 _direction;

        #endregion

        #region Properties

        /// <summary>
        /// 0 to 1: the pull length over the maximum pull.
        /// </summary>
        public float Power
        {
            get { return _power; }
        }

        /// <summary>
        /// Unit launch direction, opposite the pull, with Y counted upwards; the caller turns Y
        /// back to screen direction.
        /// </summary>
        public Vector2 Direction
        {
            get { return _direction; }
        }

        public Vector2 EndWorldPoint
        {
            set { _endWorldPoint = value; }
        }

        #endregion

        public Slingshot(Vector2 actorPosition, Vector2 endWorldPoint, GameplayScreen gameplayScreen, ScreenManager screenManager)
        {
            _actorPosition = actorPosition;
            _endWorldPoint = endWorldPoint;
            _gameplayScreen = gameplayScreen;
            _screenManager = screenManager;
            Update();
        }

        public static void Load(ContentManager contentManager)
        {
            _pouchTexture = contentManager.Load<Texture2D>(@"Content/Textures/HUD/sling_hudB");
        }

        /// <summary>
        /// Works out the pull point, power and direction from the end point and the stick (on a
        /// pad the cursor is held on the actor, so the stick does the pulling).
        /// </summary>
        public void Update()
        {
            _pullPoint = _endWorldPoint + _gameplayScreen.CursorThumbstickMovementPowerCurved * _maximumPull;
            Vector2 pull = _pullPoint - _actorPosition;
            _power = MathHelper.Clamp(pull.Length() / _maximumPull, 0f, 1f);
            if (pull != Vector2.Zero)
            {
                _direction = Vector2.Normalize(new Vector2(-pull.X, pull.Y));
            }
        }

        /// <summary>
        /// Draws the band from the actor to the pull point, thinner and redder as it stretches,
        /// and the pouch at the pull point. The actor position is kept for the next Update.
        /// </summary>
        public void Draw(SpriteBatch sb, float elapsedTime, Vector2 actorPosition)
        {
            _actorPosition = actorPosition;

            Texture2D blank = _screenManager.blankTexture;
            Vector2 band = _pullPoint - actorPosition;
            float thickness = MathHelper.Lerp(8f, 3f, _power);
            sb.Draw(blank, actorPosition, null, Color.Lerp(Color.Wheat, Color.Red, _power),
                (float)Math.Atan2(band.Y, band.X), new Vector2(0f, blank.Height / 2f),
                new Vector2(band.Length() / blank.Width, thickness / blank.Height), SpriteEffects.None, 0f);

            sb.Draw(_pouchTexture, _pullPoint, null, Color.White, 0f,
                new Vector2(_pouchTexture.Width / 2f, _pouchTexture.Height / 2f), 0.5f, SpriteEffects.None, 0f);
        }
    }
}
