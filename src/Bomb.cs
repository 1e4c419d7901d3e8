/*
 * A timed bomb actor. Update counts the fuse down, emits fuse particles along a curved path at a
 * fixed interval and raises OnTimeout once the remaining fuse is zero or below. Load attaches the
 * bomb's own explosion handler to that event, so Load must run before the fuse ends for the
 * explosion to happen. Draw plays a 0.3 second bounce-in and prints the whole seconds left above
 * the sprite.
 */
using System;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;

using GP.Audio;
using GP.Helpers;
using GP.GUI;

namespace GP
{
    public class Bomb : Actor
    {
        #region Declarations

        public delegate void TimeoutDelegate(Bomb sender, Vector2 position);
        /// <summary>
        /// Starts with an empty delegate, so raising the event with no other subscribers still
        /// works.
        /// </summary>
        public event TimeoutDelegate OnTimeout = delegate { };

        protected float _fuseRemaining;
        protected float _bombIntroTimerRemaining;
        protected float _fuseTotal;
        protected float _radius;
        protected float _emitterTriggerTimer;
        /// <summary>
        /// Seconds between fuse particle emissions.
        /// </summary>
        protected float _emitterTriggerDelay = 0.15f;
        #endregion


        #region Properties

        public float Radius
        {
            get { return _radius; }
        }
        #endregion

        public Bomb(string tag, Vector2 position,
            float fuse, float radius,
            PhysicsSimulator physicsSimulator, GameScreen gameScreen, ScreenManager screenManager)
            : base(position, physicsSimulator, gameScreen, screenManager)
        {
            _supportsDrawing = true;
            base._isFailureBlock = false;

            _fuseRemaining = fuse;
            _fuseTotal = _fuseRemaining;

            // The first fuse particle appears only after one full delay.
            _emitterTriggerTimer = _emitterTriggerDelay;

            // Length of the intro bounce; Draw uses the same 0.3 constant.
            _bombIntroTimerRemaining = 0.3f;

            _radius = radius;
            _tagName = tag;
        }
        public void Load(Texture2D texture)
        {
            base.Load(texture, null);

            this.OnTimeout += new Bomb.TimeoutDelegate(OnBomb_Timeout);
        }
        /// <summary>
        /// Physics use the position passed with the event, while the sound and effects use the
        /// bomb's current Position.
        /// </summary>
        void OnBomb_Timeout(Bomb sender, Vector2 position)
        {
            ApplyExplosionPhysics(position, 100f, 33000f);

            _screenManager.AudioManager.PlaySound(SoundItemID.Explosion, 1f, 0f, PositionPanForAudio);
            _screenManager.EffectsManager.CreateEffect_Explosion(this.Position);
            _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.BombPuff_01, this.Position);
        }

        /// <summary>
        /// Bombs ignore strong bomb hits.
        /// </summary>
        public override void OnHitByBombStrongly()
        {
        }
        public override void Draw(float elapsedTime, SpriteBatch spriteBatch, SpriteFont spriteFont, Byte drawAlpha)
        {
            _bombIntroTimerRemaining -= elapsedTime;
            if (_bombIntroTimerRemaining > 0f)
            {
                // The helper sets both alpha and scale, but the lines below overwrite the scale
                // from the bounce curve, so only its alpha is kept.
                AnimationHelper.GetBounce_AlphaAndScale(_bombIntroTimerRemaining, 0.3f,
                    ref drawAlpha, ref _scale);

                // With 0.15 s left, percent is 1 - 0.15 / 0.3 = 0.5, halfway along the curve.
                float percent = 1f - (_bombIntroTimerRemaining / 0.3f);
                _scale.X = _screenManager.CurveBounceWindow.Evaluate(percent);
                _scale.Y = _scale.X;
            }

            base.Draw(elapsedTime, spriteBatch, spriteFont, drawAlpha);

            Color color = Color.DarkOrange;
            color.A = drawAlpha;

            // The cast truncates toward zero: 2.7 shows "2", and -0.4 shows "0".
            string message = ((int)_fuseRemaining).ToString();
            Vector2 size = spriteFont.MeasureString(message);

            // The text origin is centred horizontally and 3 pixels down, drawn at double size.
            spriteBatch.DrawString(spriteFont, message, _position, color, 0f, new Vector2(size.X / 2f, 3f),
                2f, SpriteEffects.None, 0);
        }
        public void Update(float elapsedTime)
        {
            _fuseRemaining -= elapsedTime;

            /*Fuse effect*/
            _emitterTriggerTimer -= elapsedTime;
            // Fuse particles stop in the last 0.8 seconds.
            if (_fuseRemaining >= 0.8f && _emitterTriggerTimer < 0f)
            {
                Vector2 baseEmitterPosition = Vector2.Zero;
                // Example with a 10 s fuse and 4 s left: percentTotal is 0.4, so X is 14.8 and
                // moves toward 0 as the fuse burns; percentElapsed is 0.6, so Y is CurveFuse(0.6)
                // × 13.
                float percentTotal = _fuseRemaining / _fuseTotal;
                float percentElapsed = 1f - (_fuseRemaining / _fuseTotal);
                baseEmitterPosition.Y = _screenManager.CurveFuse.Evaluate(percentElapsed) * 13;
                baseEmitterPosition.X = percentTotal * 37;

                Vector2 offsetForAllEmitters = new Vector2(-34, 12);
                Vector2 emitterWorldPosition = this.Position + baseEmitterPosition + offsetForAllEmitters;
                _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.Fuse_01, emitterWorldPosition);

                _emitterTriggerTimer = _emitterTriggerDelay;
            }

            // This check runs on every Update, so the event is raised on each call made while the
            // fuse stays at or below zero.
            if (_fuseRemaining <= 0)
            {
                if (OnTimeout != null)
                {
                    OnTimeout(this, _position);
                }
            }
        }
    }
}
