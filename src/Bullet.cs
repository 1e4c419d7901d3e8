using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;

namespace GP
{
    /// <summary>
    /// A machine-gun round: a bomb with a short fuse and a small blast that throws sparks and
    /// leaves a bullet hole on the actor under it.
    /// </summary>
    public class Bullet : Bomb
    {
        /// <summary>
        /// A sixth of a bomb's blast force.
        /// </summary>
        private const float _force = 5500f;

        public Bullet(string tag, Vector2 position,
            float fuse, float radius,
            PhysicsSimulator physicsSimulator, GameScreen gameScreen, ScreenManager screenManager)
            : base(tag, position, fuse, radius, physicsSimulator, gameScreen, screenManager)
        {
        }

        /// <summary>
        /// Loads the bomb texture (drawn small) and the bullet's own blast, not the bomb's.
        /// </summary>
        public void Load()
        {
            base.Load(_screenManager.bombTexture, null);
            this.OnTimeout += new Bomb.TimeoutDelegate(OnBullet_Timeout);
        }

        void OnBullet_Timeout(Bomb sender, Vector2 position)
        {
            ApplyExplosionPhysics(position, _radius, _force);

            _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.BulletSparks_01, position);

            Geom geom = _physicsSimulator.Collide(position);
            Actor actor = geom == null ? null : geom.Body.ActorOwningThisBody as Actor;
            if (actor != null)
            {
                // The hole keeps its offset in the actor's own frame, so it turns with the actor.
                // BulletHoleManager draws the texture point (origin + half size) on the actor's
                // position, so the origin is the negated offset.
                Vector2 offset = Vector2.Transform(position - actor.Position, Matrix.CreateRotationZ(-actor.Rotation));
                ((GameplayScreen)_gameScreen).BulletHoleManager.AddBullet(actor, -offset);
            }
        }

        public override void Draw(float elapsedTime, SpriteBatch spriteBatch, SpriteFont spriteFont, byte drawAlpha)
        {
            Color color = Color.White;
            color.A = drawAlpha;
            spriteBatch.Draw(_texture, _position, null, color, 0f, _origin, 0.25f, SpriteEffects.None, 0f);
        }
    }
}
