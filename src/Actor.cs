using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using FarseerGames.FarseerPhysics.Factories;
using AdvancedCollections;
using GP.Audio;
using GP.Helpers;

namespace GP
{
  /// <summary>
  /// Base for every game piece. It holds position and rotation, which come either from a physics
  /// body or from a waypoint path, plus drawing state, collision sound and smoke handling, and
  /// explosion impulses.
  /// </summary>
  public abstract class Actor
  {
    // SHARED: for ALL actors
    protected bool _isVisible = true;
    protected Vector2 _position;
    protected float _rotation;
    protected bool _supportsFarseerPhysics; 
    protected Body _body = null;
    protected Geom _geom; 
    protected Vector2 _scale = Vector2.One;
    protected bool _isFailureBlock = false;
    protected bool _isSilent = false;
    protected bool _isWithoutMarker = false;
    protected Sprite _markerSprite = null;
    protected MarkerController _markerController = null;
    protected PhysicsSimulator _physicsSimulator;
    protected string _tagName;
    protected bool _runOnce;
    protected float _timer;
    protected SoundItemID _soundItemID;
    protected float _physicsAudioTimer = 0.0f;
    protected bool _physicsAudioReadyToPlay = false;

    #region FIELDS
    public static event EventHandler<ActorCollisionEventArgs> EventFailureBlockCollision = delegate { };
    // shared data - data common to all actors
    protected bool _supportsDrawing;
    protected bool _usesSpriteSheet;
    protected Texture2D _texture;
    protected Rectangle? _rectangle;
    protected SpriteEffects _spriteEffects;
    protected Color _drawColor;
    protected float _lifeDuration;
    protected AnimationController _animationController = null;
    // image data
    public bool ActorImageIsDirty = false;
    protected string _imageColorString;
    protected string _imageExpressionString;
    protected string _imageConfigString;
    /// <summary>
    /// A config whose second character is 'x' (such as "2x1") maps to the "1x1" image name. For
    /// example, color "R", expression "E" and config "3x1" give "RE1x1". The config must have at
    /// least two characters or Substring throws.
    /// </summary>
    protected string _imageNameMain
    {
      get
      {
        if (_imageConfigString != null && _imageConfigString.Substring(1, 1) == "x")  // dynamic expression? 
          return _imageColorString + _imageExpressionString + "1x1";
        return _imageColorString + _imageExpressionString + _imageConfigString;
      }
    }
    public string ImageExpressionString { get { return _imageExpressionString; } }
    public ExpressionState ExpressionState { get { return _expressionState; } }
    protected ExpressionState _expressionStateBacker;
    /// <summary>
    /// Setting a different state fires the animation trigger with the old and new state before the
    /// backing field changes. Assigning the same value triggers nothing.
    /// </summary>
    protected ExpressionState _expressionState
    {
      get
      {
        return _expressionStateBacker;
      }
      set
      {
        if (_expressionStateBacker != value && _animationController != null)
          _animationController.Trigger(
            _expressionStateBacker,
            value,
            _imageColorString,
            _imageConfigString);
        _expressionStateBacker = value;
      }
    }
    // path / speed
    protected WaypointController _waypointController = null;
    public WaypointController WaypointController
    {
      get { return _waypointController;  }
      // Assigning a new controller subscribes its pause events, but the previous controller is not
      // unsubscribed here. Dispose only detaches the controller that is current at that time.
      set
      {
        _waypointController = value;
        if (_waypointController != null)
        {
        _waypointController.EventOnPathPaused += OnWaypointController_PathPaused;
        _waypointController.EventOnPathUnpaused += OnWaypointController_PathUnpaused;
        }
      }
    }
    // misc
    protected AppearanceType _appearanceType;
    protected AppearanceController _appearanceController;
    protected GameScreen _gameScreen;
    protected ScreenManager _screenManager;
    protected Vector2 _origin;
    protected bool _isActive;
    protected bool _isCullable;
    protected bool _isWelded;  // Actor has been welded by player
    protected bool _isRoped;   // Actor has approved for roping
    protected bool _isSlingshot;   // Actor is attached to a slingshot
    protected Vector2 _ropeConnectionPoint;
    public Vector2 Position { get { return _position; } }
    public Vector2 PositionScreen { get { return ToScreenPosition(Position); } }
    /// <summary>
    /// Maps the screen X position to a stereo pan in [-1, 1]. With ScreenX = 1280, x = 0 gives -1,
    /// x = 640 gives 0, and x = 1280 gives 1. Positions off screen are clamped.
    /// </summary>
    public float PositionPanForAudio
    {
      get
      {
        float screenPosition = ToScreenPosition(Position).X;
        float value = (((screenPosition / (Game1.ScreenX / 2)) - 1));
        return MathHelper.Clamp(value, -1, 1);
      }
    }
    public float Rotation { get { return _rotation; } }
    public bool supportsFarseerPhysics { get { return _supportsFarseerPhysics; } }
    public Body Body { get { return _body; } }
    public Geom Geom { get { return _geom; } }  // Needed for ActorResolver
    public bool RunOnce { get { return _runOnce; } set { _runOnce = value; } }
    public float Timer { get { return _timer; } set { _timer = value; } }
    public SoundItemID SoundItemID { get; set; }
    // 
    public bool IsVisible
    {
      get { return _isVisible; }
      set
      {
        _isVisible = value;
        if (_appearanceController != null) _appearanceController.IsActive = value;
      }
    }
    public bool SupportsDrawing { get { return _supportsDrawing; } }
    public bool UsesSpriteSheet { get { return _usesSpriteSheet; } }
    public Vector2 Scale { get { return _scale; } }

    public Vector2 Origin { get { return _origin; } }
    public bool IsActive { get { return _isActive; } set { _isActive = value; } }
    public bool IsCullable { get { return _isCullable; } set { _isCullable = value; } }
    /// <summary>
    /// Only a dynamic, unwelded body that is not ignored by the threshold can disintegrate. An
    /// actor without a body never can.
    /// </summary>
    public bool IsDisintegratable
    {
      get
      {
        if (_body != null)
        {
          if (_body.IsStatic) return false;
          if (_isWelded) return false;
          if (_body.IsIgnoredByThreshold) return false;
          return true;  // robust.
        }
        return false;
      }
    }
    public bool IsWelded { get { return _isWelded; } set { _isWelded = value; } }
    public bool IsRoped { get { return _isRoped; } set { _isRoped = value; } }
    public bool IsSlingshot { get { return _isSlingshot; } set { _isSlingshot = value; } }
    public Vector2 RopeConnectionPoint { get { return _ropeConnectionPoint; } set { _ropeConnectionPoint = value;  } }

    #endregion
    #region INITIALIZATION

    public Actor(string tagName, float x, float y, PhysicsSimulator physicsSimulator,
      GameScreen gameScreen, ScreenManager screenManager)
    {
      CreateActor(tagName, x, y, physicsSimulator, gameScreen, screenManager);
    }

    public Actor(float x, float y, PhysicsSimulator physicsSimulator,
      GameScreen gameScreen, ScreenManager screenManager)
    {
      CreateActor(null, x, y, physicsSimulator, gameScreen, screenManager);
    }

    public Actor(Vector2 position, PhysicsSimulator physicsSimulator,
      GameScreen gameScreen, ScreenManager screenManager)
    {
      CreateActor(null, position.X, position.Y, physicsSimulator, gameScreen, screenManager);
    }
    public Actor(string tagName, Vector2 position, PhysicsSimulator physicsSimulator,
      GameScreen gameScreen, ScreenManager screenManager)
    {
      CreateActor(tagName, position.X, position.Y, physicsSimulator, gameScreen, screenManager);
    }

    /// <summary>
    /// A null simulator marks the actor as non-physical; every constructor ends up here.
    /// </summary>
    private void CreateActor(string tagName, float x, float y, PhysicsSimulator physicsSimulator, 
      GameScreen gameScreen, ScreenManager screenManager)
    {
      _gameScreen = gameScreen;
      _screenManager = screenManager;
      _position = new Vector2(x, y);
      _physicsSimulator = physicsSimulator;
      if (_physicsSimulator == null)
        _supportsFarseerPhysics = false;
      else
        _supportsFarseerPhysics = true;
      _tagName = tagName;
      _isActive = true;
      _isCullable = true;
    }

    // This Load doesn't deal with SpriteSheets. This Load is for simple actors 
    //   that only use a single sprite that will be drawn by whoever owns this class.
    // Warning: if you do not provide an origin, the _origin will become the center
    // of the sprite. for actors that do not use spritesheets, that may not yield the
    // desired result.
    public virtual void Load(Texture2D texture, Vector2? useThisNonCenterOrigin)
    {
      _appearanceType = AppearanceType.None;
      _appearanceController = null;
      if (texture != null) _texture = texture;
      if (!useThisNonCenterOrigin.HasValue)
      {
        if (_texture != null)
          _origin = new Vector2(_texture.Width / 2f, _texture.Height / 2f);
      }
      else
      {
        _origin = useThisNonCenterOrigin.Value;
      }
      // Holds back collision sounds for the first half second after loading.
      _physicsAudioTimer = 0.5f;
      _physicsAudioReadyToPlay = false;
    }

    public void Load(Texture2D texture)
    {
      Load(texture, null);
    }

    public void Load(Texture2D texture, Vector2? useThisNonCenterOrigin, AppearanceType appearanceType)
    {
      Load(texture, useThisNonCenterOrigin);
      SetupAppearanceController(appearanceType, 0.8f);
    }

    public void Load(Texture2D texture, Vector2? useThisNonCenterOrigin,
      AppearanceType appearanceType, float appearanceTime)
    {
      Load(texture, useThisNonCenterOrigin);
      SetupAppearanceController(appearanceType, appearanceTime);
    }

    public void SetFade(float fade)
    {
      if (_appearanceController != null)
        _appearanceController.SetFadeImmediately(fade);
    }

    /// <summary>
    /// The None case discards the controller and returns before _appearanceType is set. The Bounce
    /// case requires _screenManager to be non-null.
    /// </summary>
    private void SetupAppearanceController(AppearanceType appearanceType, float appearanceTime)
    {
      _appearanceController = new AppearanceController(_scale);
      switch (appearanceType)
      {
        case AppearanceType.None:
          _appearanceController = null;
          return;
        case AppearanceType.SimpleFade:
          _appearanceController.Load(appearanceTime);
          break;
        case AppearanceType.Bounce:
          _appearanceController.Load(_screenManager.CurveBounceWindow);
          break;
      }
      _appearanceType = appearanceType;
    }

    #endregion

    public abstract void OnHitByBombStrongly();

    public virtual void DrawHUDElements(float elapsedTime, SpriteBatch spriteBatch,
      SpriteFont spriteFont, byte drawAlpha)
    {
      if (!this._supportsDrawing) return;
      if (_markerSprite != null) _markerSprite.Draw(elapsedTime, spriteBatch, spriteFont, drawAlpha);
    }

    public virtual void Draw(float elapsedTime, SpriteBatch spriteBatch,
      SpriteFont spriteFont, byte drawAlpha)
    {
      if (!this._supportsDrawing)
        return;
      this._drawColor = Color.White;
      if (_appearanceController != null)
      {
        this._scale = _appearanceController.Scale;
        // The appearance alpha scales the caller's alpha. For example, drawAlpha 200 with Alpha
        // 0.5 gives 100.
        this._drawColor.A = (byte)(drawAlpha * _appearanceController.Alpha);
      }
      else
      {
        this._drawColor.A = drawAlpha;
      }
      if (_usesSpriteSheet)  // are we using an atlas, using animation controller, and was this animation triggered?
      {
        // An active animation replaces the source rectangle every frame. Otherwise the rectangle
        // from the last expression image stays in use.
        if (_animationController != null && _animationController.IsActive)
        {
          _rectangle = _gameScreen.ScreenManager.GlobalSpriteSheet.SourceRectangle(_animationController.CurrentAnimationFrameImageName);
        }
        spriteBatch.Draw(
          _texture,
          _position,
          _rectangle,
          _drawColor,
          _rotation,
          _origin,
          _scale,
          _spriteEffects,
          0.0f);
      }
      else
      {
        spriteBatch.Draw(
          _texture,
          _position,
          null,
          _drawColor,
          _rotation,
          _origin,
          _scale,
          _spriteEffects,
          0.0f);
      }
    }

    public virtual void Update(float elapsedTime)
    {
      _lifeDuration += elapsedTime;
      if (_timer > 0) _timer = _timer - elapsedTime;  // for future extension
      if (_appearanceController != null) _appearanceController.Update(elapsedTime);
      if (_animationController != null) _animationController.Update(elapsedTime);
      if (_waypointController != null) _waypointController.Update(elapsedTime);
      if (_markerController != null)  _markerController.Update(elapsedTime);

      // Collision audio is allowed again after 0.5 seconds without a sound. A played sound resets
      // this same timer.
      _physicsAudioTimer -= elapsedTime;
      if (_physicsAudioTimer < 0.0f)
      {
        _physicsAudioTimer = 0.5f;
        _physicsAudioReadyToPlay = true;
      }
    }

    protected void SetExpressionDefaultImage()
    {
      _imageExpressionString = _expressionState.ToTextureString();
      _texture = _gameScreen.ScreenManager.GlobalSpriteSheet.Texture;
      _rectangle = _gameScreen.ScreenManager.GlobalSpriteSheet.SourceRectangle(_imageNameMain);
    }

    /// <summary>
    /// Order matters here: the body pose is copied first, then a waypoint path overrides the
    /// position and moves the body to it. A path-driven actor therefore follows the path, not the
    /// simulation. Rotation still comes from the body.
    /// </summary>
    public virtual void UpdateAfterPhysics(float elapsedTime)
    {
      if (supportsFarseerPhysics && _body != null)  // supportsPhysics
      {
        _position = _body.Position;
        _rotation = _body.Rotation;
      }
      if (_waypointController != null)
      {
        _position = _waypointController.Position;
        if (_body != null) _body.Position = _waypointController.Position;
      }
    }

    /// <summary>
    /// Unsubscribes the events, removes geom and body from the simulator, and nulls them. A second
    /// call finds nulls and only repeats the unsubscription.
    /// </summary>
    public virtual void Dispose()
    {
      if (_waypointController != null)
      {
        _waypointController.EventOnPathPaused -= OnWaypointController_PathPaused;
        _waypointController.EventOnPathUnpaused -= OnWaypointController_PathUnpaused;
      }
      if (_geom != null)
      {
        if (_geom.OnCollision != null)
          _geom.OnCollision -= OnCollision;
        if (_geom.OnSeparation != null)
          _geom.OnSeparation -= OnSeparation;
        _physicsSimulator.Remove(_geom);
      }
      if (_body != null)
      {
        _physicsSimulator.Remove(_body);
      }
      _geom = null;
      _body = null;
    }

    public static bool IsInactive(Actor actor)
    {
      if (actor.IsActive)
        return false;
      return true;
    }

    /// <summary>
    /// Geoms currently touching this actor. A geom stays in the set until OnSeparation, so the
    /// enter logic runs once per contact pair.
    /// </summary>
    private Set<Geom> Colliding = new Set<Geom>();

   /*
    *  from the .pdf
    *  Whenever there is a collision, it calls the OnCollision event with the
    *  geometries colliding, any information known about the contact and the
    *  size of the penetration. If any function bound to OnCollision returns
    *  false, the geometries will not collide and any contact information will
    *  be discarded. Returning false from this callback is useful for
    *  implementing "one way" platforms or doors that can be moved through.
   */
    protected virtual bool OnCollision(Geom self, Geom other, ContactList contactList)
    {
      // Without a collision callback on Pickups, the piece will pass through something
      // it is supposed to collide with. HOWEVER, if the piece is in two collisions at once, there's
      // only a single collision callback. Solution: always treat Pickup callbacks as new pairings
      if (this is Pickup)
        this.OnEnterCollision(self, other, contactList);
      // Add returns false for a pair that is already touching. In that case the geom's own
      // response setting decides whether contact is resolved.
      if (Colliding.Add(other))
        return OnEnterCollision(self, other, contactList);
      return self.CollisionResponseEnabled;
    }

    /// <summary>
    /// Raises the failure-block event when a dynamic failure block touches a non-failure body. It
    /// then plays a collision sound scaled to impact speed, and at very high speed spawns a smoke
    /// puff. It always returns true, so the contact is resolved.
    /// </summary>
    protected virtual bool OnEnterCollision(Geom self, Geom other, ContactList contactList)
    {
      // some actors have a nonstandard behavior in the physics system - they are semi-transparent
      // to the ball and cause a game mechanic to occur. If this other triggers a game mechanic,
      // this self is optionally creating an event for the subscribers to that event.
      if (_isFailureBlock && !other.Body.IsFailure && !Body.IsStatic)
      {
        var ea = new ActorCollisionEventArgs();
        ea.Position = this.Position;  // position is world coordinates
        ea.PositionPanForAudio = this.PositionPanForAudio;
        var handler = EventFailureBlockCollision;  // protect against a thread switching off an event handler
        if (handler != null)
            handler(null, ea);
      }
      // Separation is negative while overlapping, so negating it gives a positive penetration
      // depth. Only the first contact point is used.
      float penetrationAmount = contactList[0].Separation * -1.0f;
      Vector2 contactPoint = contactList[0].Position;
      Vector2 v;
      self.Body.GetVelocityAtWorldPoint(ref contactPoint, out v);
      float speedOnImpact = v.Length();

      // make a collision noise

      // if sufficient speed and enough penetration
      if (speedOnImpact > 5 && penetrationAmount > _physicsSimulator.AllowedPenetration 
        && !_isSilent && _physicsAudioReadyToPlay)
      {
        // Speeds in (5, 40] are weak, (40, 100] are medium, and above 100 are strong.
        SoundItemID soundId = SoundItemID.CollisionWeak;
        if (speedOnImpact > 100) soundId = SoundItemID.CollisionStrong;
        else if (speedOnImpact > 40) soundId = SoundItemID.CollisionMedium;
 
        // Volume is proportional to speed and capped at 0.5. Speed 60 gives 0.2, and speed 150 or
        // more gives 0.5.
        float volume = MathHelper.Clamp(speedOnImpact, 0, 150);
        volume = volume/ 300.0f;

         _screenManager.AudioManager.PlaySound(
           soundId,
           volume,
           0f,
           PositionPanForAudio);
         _physicsAudioTimer = 0.5f;
         _physicsAudioReadyToPlay = false;

        if (_gameScreen.ScreenManager.DebugAudioEnabled)
        {
          Logging.WriteLine("Actor sound played; Geom {0} with Geom {6}; Coord ({1},{2}); Body speedOnImpact {3}; Penetration {4}; SoundID {5}",
            self.Tag,
            self.Position.X.ToString("0"),
            self.Position.Y.ToString("0"),
            speedOnImpact.ToString("0.00"),
            penetrationAmount.ToString("0.00"),
            soundId,
            other.Tag);
        }

        // Smoke appears only above speed 135, so only strong-sound impacts can produce it. Dark
        // and light puffs are chosen with equal odds.
        if (speedOnImpact > 135)
        {
          ParticleEffectType particleId;
          if (GP.Helpers.RandomHelper.NextBool())
            particleId = ParticleEffectType.SmokePuff_02_Dark;
          else
            particleId = ParticleEffectType.SmokePuff_03;
          _screenManager.EffectsManager.CreateParticleEffect(particleId,
            contactPoint);
        }
      }
      return true;
    }

    protected void OnSeparation(Geom self, Geom other)
    {
      Colliding.Remove(other);
    }

    /// <summary>
    /// Pushes every dynamic body other than this actor's own body away from the blast. The push
    /// scales down linearly with the distance of the nearest vertex inside the square of side
    /// 2*radius. A body at 0.7 strength or more is also told it was hit strongly.
    /// </summary>
    protected void ApplyExplosionPhysics(Vector2 explosionPosition, float radius, float fullForce)
    {
      Vector2 AABB_Corner_LowLeft = Vector2.Subtract(explosionPosition, new Vector2(radius, radius));
      Vector2 AABB_Corner_TopRight = Vector2.Add(explosionPosition, new Vector2(radius, radius));
      AABB aabb = new AABB(AABB_Corner_LowLeft, AABB_Corner_TopRight);

      // Loops over every geom in the simulator, with the square box test done per vertex.
      foreach (Geom geom in _physicsSimulator.GeomList)
      {
        if (geom.Body.IsStatic) continue;  // no use applying an impulse to a static object
        if (geom.Body.ActorOwningThisBody == this) continue;  // don't apply physics to my self

        Vector2 closestPoint = Vector2.Zero;  // this means: point not yet acquired; Vector2.Zero is never used in calculations
        bool shootOffObject = false;
        float closestDistance = Single.MaxValue;

        // loop through >all< points, it is impractical to make the optional check; a large
        // explosion square area may contain a dense cube that is well outside the explosion radius,
        // and we need to shoot it off, too
        foreach (Vector2 point in geom.WorldVertices)
        {
          if (aabb.Contains(point))
          {
            float dist = Vector2.Distance(explosionPosition, point);
            if (dist < closestDistance)
            {
              closestPoint = point;
              closestDistance = dist;
              shootOffObject = true;  // we hit the object but possibly not its centerpoint; still shoot it off
            }
          }
        }
        // When the body's center is inside the box, the center is used as the reference point
        // regardless of vertex distance.
        if (aabb.Contains(geom.Body.Position))
        {
          shootOffObject = false;
          float dist = Vector2.Distance(explosionPosition, geom.Body.Position);
          if (dist < closestDistance)
          {
            closestPoint = geom.Body.Position;
            closestDistance = dist;
            shootOffObject = false;
          }
          closestPoint = geom.Body.Position;
        }

        // Vector2.Zero serves as the marker for "no point found", so a hit located exactly at the
        // world origin is not pushed.
        if (closestPoint != Vector2.Zero)  // then this object falls within the blast zone and shoukd be shot off
        { 
          Vector2 forceVector = Vector2.Subtract(geom.Body.Position, explosionPosition);  // make a vector, 2 points
          if (forceVector == Vector2.Zero || Single.IsNaN(forceVector.X) || Single.IsNaN(forceVector.Y))  // edge case where centroids of body and blast coincide
            forceVector = Vector2.One;
          forceVector.Normalize();  // make into a unit vector
          forceVector = Vector2.Multiply(forceVector, fullForce);  // add muscle

          // now inversely adjust that force based on distance from the explosion point
          closestDistance = MathHelper.Clamp(closestDistance, 0, (radius-1));  // never below zero; prune
          float blastPercentage = ((radius - closestDistance) / radius);
          Vector2 adjustedForce = forceVector * blastPercentage;

          // let's shoot this sucker
          geom.Body.ApplyForce(adjustedForce);

          // did we hit the high-end strength threshold?
          if (blastPercentage > 0.7f)
          {
            Actor a = geom.Body.ActorOwningThisBody as Actor;
            if (a != null) a.OnHitByBombStrongly();
          }

          // extra information on the explosion
          if (_physicsSimulator.EnableDiagnostics)
            Logging.WriteLine("Explosion applied to body {0} at {4}% strength; nearest distance {3}; was vertex = {5}; full {1}; adj {2}",
              geom.Body.Tag,
              forceVector.Length().ToString("0"),
              adjustedForce.Length().ToString("0"),
              closestDistance.ToString("0.0"),
              (adjustedForce.Length() * 100 / forceVector.Length()).ToString("0"),
              shootOffObject);
        }
      } // foreach
      if (_gameScreen.ScreenManager.DebugAudioEnabled) Logging.WriteLine("BOOM");
    }

    // override this particular event handler if you are a gerbil and if you want to know when
    // the boulder launch begins
    protected virtual void OnWaypointController_PathPaused(object sender, EventArgs e) { }
    
    // override this particular event handler if you are a gerbil and if you want 
    // to know when the boulder resumes its path, judging by the new speed set by
    // the player
    protected virtual void OnWaypointController_PathUnpaused(object sender, EventArgs e) { }

    /// <summary>
    /// Without a game screen the position passes through unchanged; the comments below name Pickup
    /// construction as a case where the camera is not ready yet.
    /// </summary>
    protected Vector2 ToScreenPosition(Vector2 worldPosition)
    {
      if (_gameScreen != null)
        return Vector2.Transform(worldPosition, _gameScreen.Camera.CameraMatrix);
      else
        return worldPosition;  // defaut case: Pickup class in constructor, Camera is not ready yet
    }
    protected Vector2 ToWorldPosition(Vector2 screenPosition)
    {
      if (_gameScreen != null)
        return Vector2.Transform(screenPosition, Matrix.Invert(_gameScreen.Camera.CameraMatrix));
      else
        return screenPosition;  // defautl case: Pickup class constrict, Camera is not ready yet
    }

    /// <summary>
    /// Adds one origin per tile of a multi-tile image. The offsets assume 128-pixel tiles. For
    /// "2x1" the origins are nudged by -64 and +64 in X around the given offset, and for "3x1" by
    /// 0, -128 and +128. Unknown configs add a single centered origin.
    /// </summary>
    public static void AddToOriginList(List<Vector2> originList, string imageConfigString, Rectangle rect,
      Vector2 offsetToNudge)
    {
      switch (imageConfigString)
      {
        case "1x1":
          originList.Add(new Vector2(rect.Width / 2f, rect.Height / 2f) - offsetToNudge);
          break;
        case "2x1":
          offsetToNudge.X -= 64;  // code-point alert: meh 
          originList.Add(new Vector2(rect.Width / 2f, rect.Height / 2f) - offsetToNudge);
          offsetToNudge.X += 128;  // code-point alert: meh 
          originList.Add(new Vector2(rect.Width / 2f, rect.Height / 2f) - offsetToNudge);
          break;
        case "3x1":
          originList.Add(new Vector2(rect.Width / 2f, rect.Height / 2f) - offsetToNudge);
          offsetToNudge.X -= 128;  // code-point alert: meh 
          originList.Add(new Vector2(rect.Width / 2f, rect.Height / 2f) - offsetToNudge);
          offsetToNudge.X += 256;  // code-point alert: meh 
          originList.Add(new Vector2(rect.Width / 2f, rect.Height / 2f) - offsetToNudge);
          break;
        case "1x2":
          offsetToNudge.Y -= 64;  // code-point alert: meh 
          originList.Add(new Vector2(rect.Width / 2f, rect.Height / 2f) - offsetToNudge);
          offsetToNudge.Y += 128;  // code-point alert: meh 
          originList.Add(new Vector2(rect.Width / 2f, rect.Height / 2f) - offsetToNudge);
          break;
        case "1x3":
          originList.Add(new Vector2(rect.Width / 2f, rect.Height / 2f) - offsetToNudge);
          offsetToNudge.Y -= 128;  // code-point alert: meh 
          originList.Add(new Vector2(rect.Width / 2f, rect.Height / 2f) - offsetToNudge);
          offsetToNudge.Y += 256;  // code-point alert: meh 
          originList.Add(new Vector2(rect.Width / 2f, rect.Height / 2f) - offsetToNudge);
          break;
        default:
          originList.Add(new Vector2(rect.Width / 2f, rect.Height / 2f) - offsetToNudge);
          break;
      }
    }
    /// <summary>
    /// Gives sparks and a pop sound only when the actor has a visible marker sprite.
    /// </summary>
    public void UpdateAfterCull()
    {
      if (_markerSprite != null && _markerSprite.IsVisible)  // play a sound to denote the block leaving the playing field
      {
        _screenManager.EffectsManager.CreateParticleEffect(
          ParticleEffectType.ScoreSparks_NoCamera_02, _markerSprite.Position);
        _screenManager.AudioManager.PlaySound(SoundItemID.BlockMarkerPop, 1.0f, 0.0f,
          _markerSprite.PositionPanForAudio);
      }
    }
  }
}
