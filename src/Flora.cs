using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using GP.Audio;
using GP.Helpers;


namespace GP
{
    /// <summary>
    /// Decorative level object that bursts when struck. Penguin and HeavenPenguin animate from the
    /// global sprite sheet, and a HeavenPenguin splits into a harp and a halo piece when it
    /// detonates.
    /// </summary>
    public class Flora : Actor
    {
        FloraType _floraType;
        float _bombExplosionForce;


        /// <summary>
        /// Per-type offset in unscaled units. The body position uses it multiplied by scale, and
        /// the draw origin in Load adds it unscaled.
        /// </summary>
        Vector2 _positionAdjustment = Vector2.Zero;
        


        /// <summary>
        /// Initializes a new instance of the <see cref="Flora"/> class.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="floraType">Type of the flora.</param>
        /// <param name="bombExplosionForce">Speed added to body on explode.</param>
        /// <param name="scale">The scale.</param>
        /// <param name="rotation">The rotation.</param>
        /// <param name="physicsSimulator">The physics simulator.</param>
        /// <param name="gameScreen">The game screen.</param>
        /// <param name="screenManager">The screen manager.</param>
        public Flora(string tag, float x, float y, FloraType floraType, float bombExplosionForce, float scale, float rotation, PhysicsSimulator physicsSimulator, 
            GameScreen gameScreen, ScreenManager screenManager) :
            base(x, y, physicsSimulator, gameScreen, screenManager)
        {
            _supportsDrawing = true;
            _isFailureBlock = false;

            _tagName = tag;
            _floraType = floraType;
            _bombExplosionForce = bombExplosionForce;
            _scale = new Vector2(scale, scale);

            float width = 0;
            float height = 0;


            // Sizes here are unscaled and are multiplied by scale below.
            switch (floraType)
            {
                case FloraType.Watermelon:
                    width = 84;
                    height = 50;
                    _positionAdjustment = new Vector2(-10, 5);
                    break;
                case FloraType.Pumpkin:
                    width = 110;
                    height = 68;
                    _positionAdjustment = new Vector2(0, 5);
                    break;
                case FloraType.Skull:
                    width = 94;
                    height = 50;
                    _positionAdjustment = new Vector2(-8, 16);
                    break;
                case FloraType.Chest:
                    width = 120;
                    height = 50;
                    _positionAdjustment = new Vector2(7, 27);
                    break;
                case FloraType.Penguin:
                    width = 110;
                    height = 120;
                    _positionAdjustment = new Vector2(0, 4);
                    break;
                case FloraType.HeavenPenguin:
                    width = 110;
                    height = 120;
                    _positionAdjustment = new Vector2(0, 4);
                    break;
                case FloraType.HeavenPenguinHarp:
                    width = 88;
                    height = 115;
                    _positionAdjustment = new Vector2(0, 4);
                    break;
                case FloraType.HeavenPenguinHalo:
                    width = 136;
                    height = 63;
                    _positionAdjustment = new Vector2(0, 4);
                    break;
                case FloraType.Toad:
                    width = 83;
                    height = 136;
                    _positionAdjustment = new Vector2(0, 4);
                    break;

                default:
                    break;
            }

            // Example: a Pumpkin at scale 0.5 gets a 55 x 34 body.
            width *= scale;
            height *= scale;


            // Mass 1 keeps the body light enough for explosions to affect it, as the note below
            // explains.
            _body = BodyFactory.Instance.CreateRectangleBody(_physicsSimulator, width, height, 1.0f);
            _body.Position = _position + _positionAdjustment * scale;
            _body.Rotation = rotation;
            _rotation = rotation;
            _body.Tag = _tagName;
            _body.IsFailure = _isFailureBlock;
            _body.IsIgnoredByThreshold = true;


            //NOTE: For these, we want them to blow up objects which might be stacked
            //      nearby.  But, we don't want them to hit the ground!  So, we
            //      allow them to move.  And, importantly, we keep their mass down
            //      (above) @ 1.0 so that explosions do effect them... in some cases
            //      the mass needs to be set much higher than 1.0 to stop it from being
            //      effected by explosions.  So, it's probably a good rule to just leave
            //      gravity/friction out of all flora unless it's want the player to push something.

            if(_floraType == FloraType.HeavenPenguinHalo || _floraType == FloraType.HeavenPenguinHarp)
            {
                // Halo and harp are the pieces a HeavenPenguin spawns. They must be dynamic so
                // that the force and spin applied right after spawning actually move them.
                _body.IsStatic = false;
            }
            else
            {
                // All other types stay fixed in place but still collide and can detonate.
                _body.IsStatic = true;
            }

            


            // Create Geom
            if (PhysicsSimulator.NarrowPhaseCollider == NarrowPhaseCollider.DistanceGrid)
            {
                // The geom kind must match the simulator-wide narrow phase collider. An unknown
                // collider throws, so a Flora never exists without a geom.
                _geom = GeomFactory.Instance.CreateRectangleGeom(_physicsSimulator, _body, width, height);
            }
            else if (PhysicsSimulator.NarrowPhaseCollider == NarrowPhaseCollider.SAT)
            {
                _geom = GeomFactory.Instance.CreatePolygonGeom(_physicsSimulator, _body, Vertices.CreateSimpleRectangle(width, height), 0);
            }
            else
            {
                throw new Exception("Narrow phase collider not known");
            }

            _geom.CollisionResponseEnabled = true;
            _geom.Tag = _tagName;

            // Set Events
            _geom.OnCollision += OnCollision;
            _geom.OnSeparation += OnSeparation;
        }


        /// <summary>
        /// Loads the specified texture.
        /// </summary>
        /// <param name="texture">The texture.</param>
        /// <param name="useThisNonCenterOrigin">if set to <c>true</c> [use this origin].</param>
        public override void Load(Texture2D texture, Vector2? useThisNonCenterOrigin)
        {
            // The origin argument is not used: loading always starts from the base class default,
            // and _positionAdjustment is added to it below.
            base.Load(texture, null);

            _usesSpriteSheet = false;

            switch (_floraType)
            {
                case FloraType.Penguin:

                    // The penguin draws from the shared sprite sheet instead of the passed
                    // texture.
                    _usesSpriteSheet = true;

                    _expressionState = GP.ExpressionState.FloraPenguinIdle;

                    _animationController = new AnimationController(_screenManager.AnimationRepository, this);

                    _imageColorString = null;
                    _imageExpressionString = _expressionState.ToTextureString();

                    this._imageConfigString = null;

                    _texture = _screenManager.GlobalSpriteSheet.Texture;
                    _rectangle = _screenManager.GlobalSpriteSheet.SourceRectangle(_imageNameMain);

                    Rectangle rect = _rectangle.Value;
                    // The origin is centred on the source frame so rotation and flipping pivot
                    // about the frame middle.
                    _origin = new Vector2(rect.Width * 0.5f, rect.Height * 0.5f);


                    break;
                case FloraType.HeavenPenguin:

                    _usesSpriteSheet = true;

                    _expressionState = GP.ExpressionState.FloraHeavenPenguinIdle;

                    _animationController = new AnimationController(_screenManager.AnimationRepository, this);

                    _imageColorString = null;
                    _imageExpressionString = _expressionState.ToTextureString();

                    this._imageConfigString = null;

                    _texture = _screenManager.GlobalSpriteSheet.Texture;
                    _rectangle = _screenManager.GlobalSpriteSheet.SourceRectangle(_imageNameMain);

                    Rectangle rect2 = _rectangle.Value;
                    _origin = new Vector2(rect2.Width * 0.5f, rect2.Height * 0.5f);

                    // The idle image sets the initial frame, and the state then switches to moving
                    // so the penguin animates from its first update.
                    _expressionState = GP.ExpressionState.FloraHeavenPenguinMoving;

                    break;
                default:
                    break;
            }

            _origin += _positionAdjustment;

            if (_floraType == FloraType.HeavenPenguinHalo || _floraType == FloraType.HeavenPenguinHarp)
            {
                // Spawned pieces start with a positive _timer. OnEnterCollision ignores contacts
                // while it stays above zero, so a piece does not burst against the body that
                // spawned it.
                _timer = 0.9f;
            }

            
        }


        /// <summary>
        /// Called when [way point controller_ path paused].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnWaypointController_PathPaused(object sender, EventArgs e)
        {
            // Only the penguin types forward this event to the base handler. Every other type
            // ignores it.
            switch (_floraType)
            {
                case FloraType.Penguin:

                    base.OnWaypointController_PathPaused(sender, e);
                    _expressionState = GP.ExpressionState.FloraPenguinIdle;
                    // The penguin returns to its idle art when its path stops. HeavenPenguin keeps
                    // its current state.
                    SetExpressionDefaultImage();

                    break;
                case FloraType.HeavenPenguin:

                    base.OnWaypointController_PathPaused(sender, e);

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called when [waypoint controller_ path unpaused].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnWaypointController_PathUnpaused(object sender, EventArgs e)
        {
            switch (_floraType)
            {
                case FloraType.Penguin:

                    base.OnWaypointController_PathUnpaused(sender, e);
                    _expressionState = GP.ExpressionState.FloraPenguinMoving;

                    break;
                case FloraType.HeavenPenguin:

                    base.OnWaypointController_PathUnpaused(sender, e);
                    _expressionState = GP.ExpressionState.FloraHeavenPenguinMoving;

                    break;
                default:
                    break;
            }
        }




        /// <summary>
        /// StronglyOnHitByBomb
        /// </summary>
        public override void OnHitByBombStrongly()
        {
            // Right now, for flora, we want to maintain their static nature as
            // best as possible regardless of anything nearby exploding.

            // Normally, if the bomb is close & not held the bomb will just explode
            // immediate upon this event being raised.  So, we need to be sure that
            // we stop static bodies from always being allowed to be moved via bombs.
        }

        

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="elapsedTime">elapsed Time</param>
        public override void Update(float elapsedTime)
        {
            // Be sure to call base class's Update method
            base.Update(elapsedTime);


            // Penguins face their direction of travel. Only the sprite flips; the body is
            // untouched.
            if (_waypointController != null)
            {
                // Flip appropriately based on left-to-right state
                switch (_floraType)
                {
                    case FloraType.Penguin:
                        if (_waypointController.DirectionLeftToRight)
                            _spriteEffects = SpriteEffects.None;
                        else
                            _spriteEffects = SpriteEffects.FlipHorizontally;

                        break;
                    case FloraType.HeavenPenguin:

                        if (_waypointController.DirectionLeftToRight)
                            _spriteEffects = SpriteEffects.None;
                        else
                            _spriteEffects = SpriteEffects.FlipHorizontally;

                        break;
                    default:
                        break;
                }
            }

            
            if (_animationController != null)
            {
                // The image is rebuilt only when it is flagged dirty, not on every frame.
                if (this.ActorImageIsDirty)
                {
                    SetExpressionDefaultImage();
                }
            }
        }



        /// <summary>
        /// Called when [enter collision].
        /// </summary>
        /// <param name="self">The self.</param>
        /// <param name="other">The other.</param>
        /// <param name="contactList">The contact list.</param>
        /// <returns></returns>
        protected override bool OnEnterCollision(Geom self, Geom other, ContactList contactList)
        {
            // Every path returns true. While the timer runs, a contact is accepted but nothing
            // detonates.
            if (_timer > 0)
                return true;


            //IMPORTANT: OnHitByBombStrongly() was ignored by flora!
            //           So, we can't have floras exploding other
            //           floras randomly.  We need to only detonate
            //           on non-floras.

            if (_floraType == FloraType.HeavenPenguinHalo
                || _floraType == FloraType.HeavenPenguinHarp
                || _floraType == FloraType.Toad)
            {
                // Halo, harp and toad burst on any contact, including scenery and other flora. The
                // remaining types burst only when the other body is gameplay relevant.
                Detonate();
                _isActive = false;
            }
            else
            {
                if (other.Body.IsGameplayRelevant)
                {
                    Detonate();
                    _isActive = false;
                }
            }

            return true;
        }



        /// <summary>
        /// Detonate
        /// NOTE: This function does NOT restrict detonation based on any
        /// timer because it is externally called.
        /// </summary>
        public void Detonate()
        {
            // Explosion radius is 100 and strength comes from the constructor. Spawned pieces are
            // built with a strength of 300.
            ApplyExplosionPhysics(this.Position, 100f, _bombExplosionForce);
            // The harp skips the explosion sound and plays its own harp sound below instead.
            if (_floraType != FloraType.HeavenPenguinHarp)
                _screenManager.AudioManager.PlaySound(SoundItemID.Explosion, 1.0f, 0.0f, PositionPanForAudio);

            // Toad reuses the watermelon particles and Chest reuses the second pumpkin effect. Any
            // type without a case gets the grey effect.
            switch (_floraType)
            {
                case FloraType.Watermelon:
                    _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.Watermelon_01, this.Position);
                    _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.Watermelon_02, this.Position);
                    break;
                case FloraType.Toad:
                    _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.Watermelon_01, this.Position);
                    _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.Watermelon_02, this.Position);
                    break;
                case FloraType.Pumpkin:
                    _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.Pumpkin_01, this.Position);
                    _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.Pumpkin_02, this.Position);
                    break;
                case FloraType.Chest:
                    _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.Pumpkin_02, this.Position);
                    break;
                case FloraType.HeavenPenguinHalo:
                    _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.Gold_01, this.Position);
                    break;
                case FloraType.HeavenPenguinHarp:
                    _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.Gold_01, this.Position);
                    _screenManager.AudioManager.PlaySound(SoundItemID.Harp, 1.0f, 0.0f, PositionPanForAudio);
                    break;
                default:
                    _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.FloraGrey_02, this.Position);
                    break;
            }


            switch (_floraType)
            {
                case FloraType.HeavenPenguin:

                    // Each piece spawns 10 units to one side of the parent, at 1.1 times its scale
                    // and with no rotation.
                    Flora penguinHarp = new Flora("Harp", Position.X - 10, Position.Y, FloraType.HeavenPenguinHarp,
                        300, _scale.X * 1.1f, 0.0f, _physicsSimulator, _gameScreen, _screenManager);
                    penguinHarp.Load(_screenManager.FloraHeavenPenguinHarp, null);
                    penguinHarp.Body.ActorOwningThisBody = penguinHarp;
                    // The two pieces get opposite horizontal forces so they fly apart, and only
                    // the halo is also spun.
                    penguinHarp.Body.ApplyForce(new Vector2(-1100, 2000));
                    _gameScreen.AddActor(penguinHarp);


                    Flora penguinHalo = new Flora("Halo", Position.X + 10, Position.Y, FloraType.HeavenPenguinHalo,
                        300, _scale.X * 1.1f, 0.0f, _physicsSimulator, _gameScreen, _screenManager);
                    penguinHalo.Load(_screenManager.FloraHeavenPenguinHalo, null);
                    penguinHalo.Body.ActorOwningThisBody = penguinHalo;
                    penguinHalo.Body.ApplyForce(new Vector2(1100, -500));
                    penguinHalo.Body.ApplyAngularImpulse(1000);
                    _gameScreen.AddActor(penguinHalo);

                    break;
                default:
                    break;
            }
        }
    }
}
