using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using GP.Audio;


namespace GP
{
    /// <summary>
    /// A static, non-blocking item. When a gameplay-relevant body first touches it, it plays a
    /// sound and particle effect, adds one of its type to the gameplay screen's inventory, then
    /// marks itself inactive.
    /// </summary>
    public class Pickup : Actor
    {
        PickupType _pickupType;

        public Pickup(string tag, float x, float y, PickupType pickupType, PhysicsSimulator physicsSimulator,
            GameplayScreen gameplayScreen, ScreenManager screenManager)
            : base(x, y, physicsSimulator, gameplayScreen, screenManager)
        {
            _supportsDrawing = true;
            _isFailureBlock = false;
            _tagName = tag;
            _pickupType = pickupType;

            //NB, for original Gerbil Factory pickups, Block dimensions were 56,27
            // This made it a bit hard to grab. We not have:
            float bodyWidth = 38f;
            float bodyHeight = 45f;

            _body = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance.CreateRectangleBody(_physicsSimulator, bodyWidth, bodyHeight, 1); // Specify the width, height, and mass for a Rectangle Body.

            _body.Position = _position; //we specifically DON'T use _pickupType.Size.Width/2
            _body.Tag = _tagName;
            _body.IsFailure = _isFailureBlock;
            // Static, so the pickup stays where it was placed instead of falling under gravity.
            _body.IsIgnoredByThreshold = true;
            _body.IsStatic = true;

            //We need to use a small _RectangleSize method, otherwise it has significantly wider base than the
            //polygon method being used with the texture. This creates an effect where the bat bounces a long way
            //out, away from the block.
            if (PhysicsSimulator.NarrowPhaseCollider == NarrowPhaseCollider.DistanceGrid)
            {
                // The geom matches the body size, so the touch area is the 38 by 45 box rather
                // than the texture outline.
                _geom = GeomFactory.Instance.CreateRectangleGeom(_physicsSimulator, _body, bodyWidth, bodyHeight);
            }
            else if (PhysicsSimulator.NarrowPhaseCollider == NarrowPhaseCollider.SAT)
            {
                _geom = GeomFactory.Instance.CreatePolygonGeom(_physicsSimulator, _body,
                    FarseerGames.FarseerPhysics.Collisions.Vertices.CreateSimpleRectangle(bodyWidth, bodyHeight),
                    0.0f);
            }
            else
            {
                // Any other collider setting makes construction fail before a geom exists, so
                // later uses of _geom never see null.
                throw new Exception("Narrow phase collider not known");
            }

            // Touching objects pass through the pickup instead of bouncing off; collection comes
            // from the collision handler.
            _geom.CollisionResponseEnabled = false;
            _geom.Tag = _tagName;

            _geom.OnCollision += new
                FarseerGames.FarseerPhysics.Collisions.CollisionEventHandler(OnCollision);

            _geom.OnSeparation += new
                FarseerGames.FarseerPhysics.Collisions.SeparationEventHandler(OnSeparation);
        }


        /// <summary>
        /// The texture is chosen by the pickup type. A type not listed here throws, so every pickup
        /// that loads has one of these five types.
        /// </summary>
        public override void Load(Texture2D texture, Vector2? useThisNonCenterOrigin)
        {
            switch (_pickupType)
            {
                case PickupType.Bomb:
                    _texture = _gameScreen.ScreenManager.ContentManager.Load<Texture2D>
                        ("Content/Textures/HUD/bomb");
                    break;
                case PickupType.Rope:
                    _texture = _gameScreen.ScreenManager.ContentManager.Load<Texture2D>
                        ("Content/Textures/HUD/rope_hudB");
                    break;
                case PickupType.Disintegrator:
                    _texture = _gameScreen.ScreenManager.ContentManager.Load<Texture2D>
                        ("Content/Textures/HUD/disint_hudB");
                    break;
                case PickupType.Gatling:
                    _texture = _gameScreen.ScreenManager.ContentManager.Load<Texture2D>
                        ("Content/Textures/HUD/gatling_hudB");
                    break;
                case PickupType.Slingshot:
                    _texture = _gameScreen.ScreenManager.ContentManager.Load<Texture2D>
                        ("Content/Textures/HUD/sling_hudB");
                    break;
                default:
                    throw new Exception("Pickup type not known");
            }

            base.Load(_texture, null);

            //Adjust our origin slightly so that things can hang on it a bit better
            //Not our body though, which remains in tact for physics & input calculations
            if (_pickupType == PickupType.Bomb)
            {
                // Applied after base.Load, and only to the bomb's drawn origin; the body position
                // is unchanged.
                _origin.Y += 10;
            }
        }


        /// <summary>
        /// A strong bomb hit leaves the pickup in place and uncollected.
        /// </summary>
        public override void OnHitByBombStrongly()
        {
            return; //we do nothing
        }


        public override void Draw(float elapsedTime, SpriteBatch spriteBatch, SpriteFont spriteFont, byte drawAlpha)
        {
            base.Draw(elapsedTime, spriteBatch, spriteFont, drawAlpha);
        }


        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);
        }

        /// <summary>
        /// Only bodies flagged IsGameplayRelevant collect the item, and only while it is still
        /// active; anything else touches it with no effect. Returns true whether or not the item
        /// was collected.
        /// </summary>
        protected override bool OnEnterCollision(Geom self, Geom other, ContactList contactList)
        {
            if (_isActive && other.Body.IsGameplayRelevant)
            {
                EffectsManager fxManager = _screenManager.EffectsManager; 

           
                //start: Effects

                switch (_pickupType)
                {
                    case PickupType.Bomb:
                        _screenManager.AudioManager.PlaySound(SoundItemID.Explosion, 1.0f, 0.0f, PositionPanForAudio);
                        fxManager.CreateParticleEffect(ParticleEffectType.Firework_01, Position);
                        break;

                    case PickupType.Rope:
                        _screenManager.AudioManager.PlaySound(SoundItemID.RopeSnap, 1.0f, 0.0f, PositionPanForAudio);
                        fxManager.CreateParticleEffect(ParticleEffectType.Firework_01, Position);
                        break;

                    case PickupType.Disintegrator:
                        _screenManager.AudioManager.PlaySound(SoundItemID.Disintegrate, 1.0f, 0.0f, PositionPanForAudio);
                        fxManager.CreateParticleEffect(ParticleEffectType.Firework_02, Position);
                        break;

                    case PickupType.Gatling:
                        _screenManager.AudioManager.PlaySound(SoundItemID.Explosion, 1.0f, 0.0f, PositionPanForAudio);
                        fxManager.CreateParticleEffect(ParticleEffectType.Firework_02, Position);
                        break;

                    case PickupType.Slingshot:
                        _screenManager.AudioManager.PlaySound(SoundItemID.RopeSnap, 1.0f, 0.0f, PositionPanForAudio);
                        fxManager.CreateParticleEffect(ParticleEffectType.Firework_01, Position);
                        break;

                    // A type without an effect here is still added to the inventory, just
                    // silently.
                    default:
                        break;
                }

                //end: Effects

                //Add 1 to the pickup item that we collected?
                ((GameplayScreen)_gameScreen).AddPickupItem(_pickupType);

                // Cleared after the item is added, so the inventory gains exactly one item for
                // this touch.
                _isActive = false;
            }

            return true;
        }
    }
}
