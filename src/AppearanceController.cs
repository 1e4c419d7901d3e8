/*
 * Moves a fade value between 0 and 1, raising it while the controller is active and lowering it
 * while inactive, and exposes it as Alpha. When a curve is loaded, it also sets Scale from that
 * curve. Call one of the Load overloads before Update, because the speed starts at zero and the
 * fade would not move.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using GP;

namespace GP
{
    public class AppearanceController
    {
        //
        // Fields
        //
        protected float _alpha;
        protected Vector2 _scale;

        protected float _fade;
        protected float _fadeSpeed;

        protected bool _isActive;

        protected Curve _curve;

        protected Vector2 _scaleMaximum;

        //
        // Properties
        //
        public float Alpha { get { return _alpha; } }
        public Vector2 Scale { get { return _scale; } }
        public bool IsActive { get { return _isActive; } set { _isActive = value; } }

        //
        // Constructor
        //
        public AppearanceController(Vector2 scaleMaximum)
        {
            _isActive = false;

            _fade = 0;

            _scaleMaximum = scaleMaximum;
            _scale = _scaleMaximum;
        }

        //
        // Methods
        //
        public void SetFadeImmediately(float value)
        {
            _fade = MathHelper.Clamp(value, 0, 1);
        }

        public virtual void Update(float elapsedTime)
        {
            // The speed is in fade units per unit of elapsed time. With speed 4 and elapsedTime
            // 0.05, the fade moves by 0.2 on each call.
            float modifier = elapsedTime * _fadeSpeed;
            if (_isActive == true)
            {
                _fade = Math.Min(_fade + modifier, 1);
            }
            else
            {
                _fade = Math.Max(_fade - modifier, 0);
            }

            _alpha = _fade;

            if (_curve != null)
            {
                // Without a curve, Scale keeps whatever value the constructor or the last curved
                // update gave it.
                float scaleFactor = _curve.Evaluate(_fade);

                _scale = new Vector2(scaleFactor * _scaleMaximum.X, scaleFactor * _scaleMaximum.Y);
            }
        }


        // Fadeto load method
        public virtual void Load(Curve curve)
        {
            _curve = curve;
            // With a speed of 4, a full fade from 0 to 1 takes a quarter of one elapsed-time unit.
            _fadeSpeed = 4;
        }

        // Timed load method (linear)
        public virtual void Load(float fadeTime)
        {
            _curve = null;
            // The fade is linear. A fadeTime of 2 gives a speed of 0.5, so a full fade takes two
            // units of elapsed time.
            _fadeSpeed = 1.0f / fadeTime;
        }
    }
}
