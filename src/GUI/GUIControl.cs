/*
 * A sprite that fades in while active and out while inactive, with its alpha and its scale both
 * driven by the fade level. Update moves the fade toward 1 or 0, and Draw turns it into colour
 * alpha and a curve-based scale. Load must run before Draw, because the texture, curve and origin
 * are only set there.
 */
namespace GP.GUI
{
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

    class GUIControl
    {
        protected float _fade;
        protected bool _isActive;
        protected Texture2D _texture;
        protected Vector2 _origin;
        protected Vector2 _position;
        protected Curve _curve;

        public bool IsActive
        {
            get { return this._isActive;  }
            set { this._isActive = value; }
        }

        public GUIControl()
        {
            this._isActive = false;
            this._fade = 0.0f;
        }

        /// <summary>
        /// Update method.
        /// </summary>
        public virtual void Update(float elapsedTime)
        {
            // The fade rate is 4 per second, so going from 0 to 1 takes 0.25 s; at 60 fps that is
            // about 0.067 per frame, clamped to the range 0 to 1.
            float fadeValue = elapsedTime * 4f;

            if (this._isActive)
                this._fade = Math.Min(this._fade + fadeValue, 1.0f);
            else
                this._fade = Math.Max(this._fade - fadeValue, 0.0f);
        }

        public virtual void Draw(SpriteBatch spriteBatch, float alphaAdjustment)
        {
            Color drawColor = Color.White;
            // With fade 0.5 and alphaAdjustment 1, the alpha byte is 127 after truncation.
            drawColor.A = (byte)((this._fade * 255.0f) * alphaAdjustment);

            // The scale is the curve's value at the current fade times 0.6, so a curve giving 1 at
            // fade 1 draws the sprite at 60% size.
            float scaler = this._curve.Evaluate(this._fade) * 0.6f;
            spriteBatch.Draw(this._texture, this._position, null, drawColor, 0.0f, this._origin, scaler, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Load content for the gui object.
        /// </summary>
        public virtual void Load(Vector2 position, Texture2D texture, Curve curve)
        {
            this._position = position;
            this._texture = texture;
            this._curve = curve;
            // Centring the origin makes the sprite draw centred on _position and scale about its
            // middle.
            this._origin = new Vector2(this._texture.Width / 2f, this._texture.Height / 2f);
        }
    }
}
