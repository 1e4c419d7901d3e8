/*
 * Keeps a reusable pool of bullet-hole sprites, each attached to an actor and drawn at that
 * actor's position and rotation. AddBullet picks a random texture and fills the first free slot,
 * and it grows the list only when every slot is in use. RemoveBulletsForActor marks that actor's
 * slots free for reuse instead of removing them, so the list never shrinks. Draw renders only the
 * slots in use, all with the same alpha.
 */
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GP;

namespace GP
{
    public class BulletHoleManager
    {
        private ScreenManager _screenManager;
        private GameScreen _gameScreen;
        private List<BulletHole> _bulletHoles;

        //
        // Constructor
        //
        public BulletHoleManager(int total, GameScreen gameScreen, ScreenManager screenManager)
        {
            _screenManager = screenManager;
            _gameScreen = gameScreen;
            // Here total only sets the starting capacity. The list starts empty, and slots are
            // created as bullets are added.
            _bulletHoles = new List<BulletHole>(total);
        }

        //
        // Methods
        //
        public void AddBullet(Actor actor, Vector2 origin)
        {
            Texture2D texture = _screenManager.BulletHoleTextures.GetRandomEntry();
            float scale = 1;
            // The origin is shifted by half the texture size, using integer division. For a 32 by
            // 16 texture, an origin of (0,0) becomes (16,8).
            Vector2 realOrigin = origin + new Vector2(texture.Width/2, texture.Height/2);
            bool bulletInserted = false;

            foreach (BulletHole bulletHole in _bulletHoles)
            {
                if (bulletHole.IsBeingUsed == false)
                {
                    bulletHole.Actor = actor;
                    bulletHole.Texture = texture;
                    bulletHole.Origin = realOrigin;
                    bulletHole.Scale = scale;
                    bulletHole.IsBeingUsed = true;
                    bulletInserted = true;
                    break;
                }
            }

            // This runs only when no free slot was found, which includes the first call on an
            // empty list.
            if (bulletInserted == false)
            {
                _bulletHoles.Add(new BulletHole()
                            {
                                Actor = actor,
                                Texture = texture,
                                Origin = realOrigin,
                                Scale = scale,
                                IsBeingUsed = true
                            });
            }
        }

        public void RemoveBulletsForActor(Actor actor)
        {
            foreach (BulletHole bulletHole in _bulletHoles)
            {
                if (bulletHole.Actor == actor)
                {
                    bulletHole.Initialise();
                    bulletHole.IsBeingUsed = false;
                }
            }
        }

        public void Draw(float elapsedTime, SpriteBatch sb, byte drawAlpha)
        {
            Color color = Color.White;
            color.A = drawAlpha;

            foreach (BulletHole bulletHole in _bulletHoles)
            {
                if (bulletHole.IsBeingUsed == true)
                {
                    // Position and rotation are read from the owning actor on every draw, so the
                    // hole follows the actor as it moves.
                    sb.Draw(bulletHole.Texture, bulletHole.Actor.Position, null, color, 
                        bulletHole.Actor.Rotation, bulletHole.Origin, bulletHole.Scale, SpriteEffects.None, 0);
                }
            }
        }
    }
}
