using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GP
{
    /// <summary>
    /// Physics-less actor for menus, HUD and markers. It draws a texture, an expression image from
    /// the global sprite sheet (animated on expression changes), or a line of text.
    /// </summary>
    public class Sprite : Actor
    {
        private string _text;
        private Color _textColor;

        /// <summary>
        /// Font of a text sprite; set it before the first Draw.
        /// </summary>
        public SpriteFont SpriteSpriteFont { get; set; }

        /// <summary>
        /// Texture sprite: Load gives the texture.
        /// </summary>
        public Sprite(string tag, float x, float y, float scale, GameScreen gameScreen, ScreenManager screenManager)
            : base(tag, x, y, null, gameScreen, screenManager)
        {
            _supportsDrawing = true;
            // Set before Load, because the appearance controller takes the scale as its maximum.
            _scale = new Vector2(scale, scale);
        }

        /// <summary>
        /// Expression sprite: loaded with a null texture, it shows the sprite-sheet image of the
        /// state. ExpressionState.None makes a texture sprite.
        /// </summary>
        public Sprite(string tag, ExpressionState expressionState, float x, float y, float scale, GameScreen gameScreen, ScreenManager screenManager)
            : this(tag, x, y, scale, gameScreen, screenManager)
        {
            _expressionState = expressionState;
        }

        /// <summary>
        /// Text sprite: the text is drawn with SpriteSpriteFont, its top left at the position.
        /// </summary>
        public Sprite(string tag, string text, Color textColor, float x, float y, float scale, GameScreen gameScreen, ScreenManager screenManager)
            : this(tag, x, y, scale, gameScreen, screenManager)
        {
            _text = text;
            _textColor = textColor;
        }

        public override void Load(Texture2D texture, Vector2? useThisNonCenterOrigin)
        {
            base.Load(texture, useThisNonCenterOrigin);

            if (texture == null && _expressionState != ExpressionState.None)
            {
                _usesSpriteSheet = true;
                _animationController = new AnimationController(_screenManager.AnimationRepository, this);
                SetExpressionImage();
            }
        }

        /// <summary>
        /// Changing the state plays the animation strip of the change, if there is one, and then
        /// shows the image of the new state.
        /// </summary>
        public void SetExpressionState(ExpressionState state)
        {
            _expressionState = state;
            SetExpressionImage();
        }

        public void SetPosition(Vector2 position)
        {
            _position = position;
        }

        public void SetRotation(float rotation)
        {
            _rotation = rotation;
        }

        public override void OnHitByBombStrongly()
        {
        }

        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);

            // A finished animation flags the image dirty; the state's own image comes back.
            if (_animationController != null && ActorImageIsDirty)
            {
                SetExpressionImage();
                ActorImageIsDirty = false;
            }
        }

        /// <summary>
        /// A hidden sprite draws nothing.
        /// </summary>
        public override void Draw(float elapsedTime, SpriteBatch spriteBatch, SpriteFont spriteFont, byte drawAlpha)
        {
            if (!IsVisible)
                return;

            if (_text == null)
            {
                base.Draw(elapsedTime, spriteBatch, spriteFont, drawAlpha);
                return;
            }

            Color color = _textColor;
            color.A = drawAlpha;
            if (_appearanceController != null)
            {
                _scale = _appearanceController.Scale;
                color.A = (byte)(drawAlpha * _appearanceController.Alpha);
            }
            spriteBatch.DrawString(SpriteSpriteFont, _text, _position, color, _rotation, Vector2.Zero, _scale, _spriteEffects, 0f);
        }

        /// <summary>
        /// Shows the sprite-sheet image of the current state, centred on the position.
        /// </summary>
        private void SetExpressionImage()
        {
            SetExpressionDefaultImage();
            _origin = new Vector2(_rectangle.Value.Width * 0.5f, _rectangle.Value.Height * 0.5f);
        }
    }
}
