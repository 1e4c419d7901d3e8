using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;

namespace GP
{
    /// <summary>
    /// The view of the world, shared by all screens as a game service. Position is the world point
    /// drawn at the top left of the screen, so at Position (0,0) and Zoom 1 a level laid out in
    /// 0..ScreenX by 0..ScreenY shows as authored, its parallax layers too. Menus keep that view.
    /// In gameplay the view follows the tracking body (the cursor, which lives in screen
    /// coordinates) so the view is as authored while the cursor is in the middle of the screen,
    /// within MinPosition and MaxPosition; the active player's triggers zoom in and out about the
    /// screen centre.
    /// </summary>
    public class Camera : GameComponent
    {
        private const float _zoomMaximum = 2;

        private Vector2 _position;
        private Vector2 _minPosition;
        private Vector2 _maxPosition;
        private float _zoom;
        private Body _trackingBody;
        private bool _isGameplayUsage;
        private CameraInputHelper _inputHelper = new CameraInputHelper();

        /// <summary>
        /// World to screen: moves Position to the top left, then zooms about the screen centre.
        /// </summary>
        public Matrix CameraMatrix
        {
            get
            {
                Vector2 centre = ScreenCentre;
                return Matrix.CreateTranslation(-_position.X - centre.X, -_position.Y - centre.Y, 0) *
                    Matrix.CreateScale(_zoom, _zoom, 1) *
                    Matrix.CreateTranslation(centre.X, centre.Y, 0);
            }
        }

        /// <summary>
        /// Not clamped here: the parallax layers scale it while they draw and then set it back.
        /// </summary>
        public Vector2 Position { get { return _position; } set { _position = value; } }
        public Vector2 MinPosition { set { _minPosition = value; } }
        public Vector2 MaxPosition { set { _maxPosition = value; } }
        public float Zoom { get { return _zoom; } }
        /// <summary>
        /// Size of the world area in view.
        /// </summary>
        public Vector2 CurSize { get { return new Vector2(Game1.ScreenX, Game1.ScreenY) / _zoom; } }
        public Body TrackingBody { set { _trackingBody = value; } }
        public PlayerIndex ActivePlayerIndex { set { _inputHelper.Index = value; } }

        private static Vector2 ScreenCentre { get { return new Vector2(Game1.ScreenX / 2f, Game1.ScreenY / 2f); } }

        public Camera(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(Camera), this);
            Reset();
        }

        /// <summary>
        /// The fixed view of the screen.
        /// </summary>
        public void ConfigureForMenuUsage()
        {
            Reset();
            _isGameplayUsage = false;
        }

        /// <summary>
        /// Starts from the fixed view; the screen then sets the tracking body and the clamps.
        /// </summary>
        public void ConfigureForGameplayUsage()
        {
            Reset();
            _isGameplayUsage = true;
        }

        public override void Update(GameTime gameTime)
        {
            if (_isGameplayUsage)
            {
                _inputHelper.Update();
                // Full pressure on a trigger zooms by 1 a second, between 1 and _zoomMaximum.
                _zoom = MathHelper.Clamp(_zoom + (_inputHelper.RightTriggerPosition - _inputHelper.LeftTriggerPosition) * (float)gameTime.ElapsedGameTime.TotalSeconds, 1, _zoomMaximum);

                if (_trackingBody != null)
                    _position = Vector2.Clamp(_trackingBody.Position - ScreenCentre, _minPosition, _maxPosition);
            }
            base.Update(gameTime);
        }

        private void Reset()
        {
            _position = Vector2.Zero;
            _minPosition = Vector2.Zero;
            _maxPosition = Vector2.Zero;
            _zoom = 1;
            _trackingBody = null;
        }
    }
}
