/*
 * Runs one playable level: it builds a Farseer physics world and its actors from a level file,
 * turns player input into weapon use and flipper pushes, and decides when the level is passed or
 * failed. Initialize configures the camera, simulator, play timer and static event subscriptions,
 * and LoadContent must follow it because it fills lists those steps create. LoadContent reads the
 * level's custom properties in a fixed order, since chains, welds, motors and weapon slots depend
 * on blocks and pickups created earlier. Each Update advances timers, bombs, actors and physics,
 * then shows an end screen once when the status leaves Playing. Draw composes sky, background
 * layers, actors, chains, weapons, post effects, water, foreground and HUD, and Dispose detaches
 * the static event handlers.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using EasyStorage;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using FarseerGames.FarseerPhysics.Factories;
using GP.Audio;
using GP.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;

#endregion

namespace GP
{
    // This screen implements the actual game logic.
    public class GameplayScreen : GameScreen, IDisposable
    {
        #region Constants

        /// <summary>
        /// Seconds. It is also the starting value of _fadeInTimer.
        /// </summary>
        private const float _fadeInTotalTime = 2; // secs

        #endregion Constants

        #region Vars

        /// <summary>
        /// Taken from the game services in Initialize and hidden straight away. Draw uses it only
        /// for the brief bright flash that follows a bomb timeout, driven by _bombFlashTimer.
        /// </summary>
        private BloomComponent _bloomComponent;
        /// <summary>
        /// The five weapon flags gate both input handling and HUD drawing.
        /// LoadContent_WeaponsAndHUDSprites sets them from starting counts, pickup types placed in
        /// the level and the machine-gun option. Enabling gatlings forces bombs off, because both
        /// weapons fire on the A button.
        /// </summary>
        private bool _bombsEnabled;
        private bool _ropesEnabled;
        private bool _disintsEnabled;
        private bool _gatlingsEnabled;
        private bool _slingshotsEnabled;
        /// <summary>
        /// Created in LoadContent with a value of 50. Update asks it to drop holes that belong to
        /// inactive actors, so holes are not left floating where a removed block used to be.
        /// </summary>
        private BulletHoleManager _bulletHoleManager;
        /// <summary>
        /// Set in LoadContent_MainBlocks when at least one flipper block was built.
        /// HandlePlayerInput skips all shoulder-button and O/P key handling while it is false.
        /// </summary>
        private bool _flippersActive;
        /// <summary>
        /// Holds every block whose final personality is Flipper, in level order. The list must
        /// exist before LoadContent_MainBlocks runs, which is why Initialize creates it.
        /// </summary>
        private List<Block> _flippers;
        /// <summary>
        /// The success region built from the Main layer's "Threshold" rectangle. _thresholdFail is
        /// an optional second region built from "ThresholdFail"; both are also added to the actor
        /// list so they update and draw.
        /// </summary>
        private Threshold _threshold;
        private Threshold _thresholdFail;
        /// <summary>
        /// Recomputed at the end of every HandlePlayerInput call from which weapon is being held.
        /// </summary>
        private CursorMode _cursorMode;

        // Logic
        private float _waterDelta;
        /// <summary>
        /// Shader phase values passed to the water effect. Update advances them at 6 and 7.5
        /// radians per second and subtracts 2π when either passes it, so they stay small and the
        /// wave never jumps.
        /// </summary>
        private float _waterTheta;

        /// <summary>
        /// Recomputed each Update. It is true only when bombs do not regenerate, every weapon count
        /// is zero and no placed bomb is still burning.
        /// </summary>
        private bool _noWeaponsLeft;

        /// <summary>
        /// The milliseconds of total game time when the first weapon was fired.
        /// </summary>
        private float _weaponUsageTime_First;

        /// <summary>
        /// The milliseconds of total game time when the last weapon was used.
        /// </summary>
        private float _weaponUsageTime_Last;

        /// <summary>
        /// True when the level's "Bombs" property has -1 in its Y component. Update then calls
        /// UpdateBombRegen, and the HUD shows the infinite-bomb sprite instead of the normal one.
        /// </summary>
        private bool _bombsRegenerate;
        /// <summary>
        /// Seconds that must pass after the bomb stock drops below its maximum before the first
        /// regenerated bomb appears. UpdateBombRegen resets it to 5.5 each time the stock is full
        /// again.
        /// </summary>
        private float _bombRegenIntroTimer = 5.5f; // Small delay is to allow for stars to float-in-view
        /// <summary>
        /// Interval between regenerated bombs once the intro delay has run out.
        /// </summary>
        private float _bombRegenTimer = 0.5f;
        /// <summary>
        /// Bombs added by regeneration since the stock was last full. UpdateBombRegen resets it
        /// together with the intro timer.
        /// </summary>
        private int _bombRegenCount;
        /// <summary>
        /// The level's starting bomb count, raised by one for each bomb pickup. Regeneration
        /// refills the stock up to this value and no further.
        /// </summary>
        private int _bombsMaximum;
        private int _bombsLeft_Backer;
        /// <summary>
        /// Countdown that spaces gatling shots while A is held. It starts at 0.1 s and is reset to
        /// 0.1 s after each repeat shot and when the button is released.
        /// </summary>
        private float _gatlingTimeToAutoRepeatRemaining = 0.1f;
        private List<LevelMessage> _levelMessages = new List<LevelMessage>();
        /// <summary>
        /// Incremented when a bomb is placed and decremented in OnBomb_Timeout. Bullets share the
        /// bomb list but never change this count, so it reflects real bombs only.
        /// </summary>
        private int _bombsBurning;
        /// <summary>
        /// Layers whose names begin with "Draw_Foreground_". They are taken out of the level's
        /// layer list and drawn after the water, so they appear over it.
        /// </summary>
        private List<Layer> _foregroundLayers = new List<Layer>(4);
        private float _fadeInTimer = _fadeInTotalTime;
        /// <summary>
        /// Each "...LeftString" field caches the "x N" text for the HUD. The matching count
        /// property rebuilds it on every assignment, so Draw never formats numbers.
        /// </summary>
        private string _bombsLeftString;
        /// <summary>
        /// Set to 0.55 s when a bomb times out. Draw counts it down and maps the remainder to a
        /// bloom brightness, so each explosion flashes the screen briefly.
        /// </summary>
        private float _bombFlashTimer;
        private int _disintsLeft_Backer;
        private string _disintsLeftString;
        private int _ropesLeft_Backer;
        private string _ropesLeftString;
        private int _gatlingsLeft_Backer;
        private string _gatlingsLeftString;
        private int _slingshotsLeft_Backer;
        private string _slingshotsLeftString;
        /// <summary>
        /// HUD icons for each weapon slot. They are positioned from the HUD slot positions computed
        /// in LoadContent_WeaponsAndHUDSprites, and pickups re-trigger their appear animation by
        /// fading them back from zero.
        /// </summary>
        private Sprite _spriteBomb;
        private Sprite _spriteBombInfinite;
        private Sprite _spriteRope;
        private Sprite _spriteSlingshot;
        private Sprite _spriteDisint;
        /// <summary>
        /// Raw level number set by the constructor. The _currentLevelNumber property wraps it and
        /// also pushes the value to the level repository.
        /// </summary>
        private int _currentLevelNumber_Backer;
        /// <summary>
        /// Display text in the form "number. title", rebuilt whenever _currentLevelNumber is
        /// assigned.
        /// </summary>
        private string _currentLevelNumberString;
        private string _currentLevelTitle;

        /// <summary>
        /// Backing value for _levelStatus. The threshold, timer and failure-block handlers move it
        /// from Playing to Passed or Failed, and Update reacts once it changes.
        /// </summary>
        private LevelStatus _levelStatus_Backer;

        /// <summary>
        /// If true, shows previous level vs next level
        /// or previous level vs retry level.
        /// 
        /// If false, enables click to retry selected level/
        /// </summary>
        private bool _allowSkipOptionOnLevelMessageEndScreen;

        /// <summary>
        /// Hidden and stopped until the first weapon or flipper use, when
        /// ActivatePhysicsAndTimerAndResetComboCounter starts and shows it. Its time is saved as
        /// the level result on a pass.
        /// </summary>
        private PlayTimer _playTimer;

        /// <summary>
        /// The loaded level. After LoadContent its layer list holds only layers whose names begin
        /// with "Draw", and Draw walks that list for the background pass.
        /// </summary>
        private Level _level;

        /// <summary>
        /// Null unless a controlling player exists, the mouse is off and rumble is enabled in the
        /// options. Every use checks for null first.
        /// </summary>
        private RumbleManager _rumbleManager;

        /// <summary>
        /// Read from the "IsFinalLevel" property. When set, Update runs UpdatePayloadFinale every
        /// frame.
        /// </summary>
        private bool _levelIsFinale;
        /// <summary>
        /// Weather particle type read from the background level first and then from the level
        /// itself. It is only used when _levelHasWeather is true.
        /// </summary>
        private ParticleEffectType? _levelWeatherParticleEffectType;
        private bool _levelHasWeather;
        /// <summary>
        /// Read from the "NoDancing" property. When set, blocks are not pushed around after a
        /// wipeout pass.
        /// </summary>
        private bool _levelHasNoDancing;
        private float _videoLoadTimer = 1; // The amount of time after game begins to wait when loading video content.
        private float _videoInitialDelayTimer = 6;
        private bool _videoHasStartedPlaying;
        /// <summary>
        /// The layer named exactly "Draw_Foreground". Draw paints it inside the main sprite batch,
        /// after actors and chains but before the water and the "Draw_Foreground_" layers.
        /// </summary>
        private Layer _foregroundLayer;

        /// <summary>
        /// Read from "IsPortrait". It chooses which pair of camera clamp rectangles from Dashboard
        /// is applied.
        /// </summary>
        private bool _isPortrait;

        /// <summary>
        /// Seconds that UpdatePayloadPassedOrFailed waits after a failure block is hit before it
        /// shows the end screen. This gives the collision, sirens and alarm time to play.
        /// </summary>
        private float _levelStatusFailureBlockDelay = 1;

        /// <summary>
        /// How long the level title stays on screen, in seconds. It only counts down once the play
        /// timer is visible, and DrawHUD uses the remainder divided by 2 as the title's opacity.
        /// </summary>
        private float _crossfadeTimer = 2;

        /// <summary>
        /// Read from "SuccessIsInstant" and passed to both threshold regions.
        /// </summary>
        private bool _successIsInstant;
        private bool _freezeAtFinish;
        private bool _levelStatusWipeout;
        private LevelStatusWipeoutReason _levelStatusWipeoutReason;
        private LevelStatusFailureReason _levelStatusFailureReason;

        #endregion Vars

        #region Properties

        /// <summary>
        /// Exposed so actors created by this screen can add bullet holes.
        /// </summary>
        public BulletHoleManager BulletHoleManager
        {
            get { return _bulletHoleManager; }
        }

        public Threshold Threshold
        {
            get { return _threshold; }
        }

        public CursorMode CursorMode
        {
            get { return _cursorMode; }
        }

        /// <summary>
        /// Refreshed every Update, before the level status is checked.
        /// </summary>
        public bool NoWeaponsLeft
        {
            get { return _noWeaponsLeft; }
        }

        /// <summary>
        /// Setter that spots increases. Going from 2 to 3 rebuilds the text as "x 3" and floats
        /// that text at the bomb HUD slot; going from 3 to 2 only rebuilds the text. LoadContent
        /// relies on this to avoid a spurious floating number.
        /// </summary>
        private int _bombsLeft
        {
            get { return _bombsLeft_Backer; }
            set
            {
                bool increasedAmountLeft = false;
                if (value > _bombsLeft_Backer)
                {
                    increasedAmountLeft = true;
                }
                _bombsLeft_Backer = value;
                _bombsLeftString = "x " + _bombsLeft_Backer.ToString();
                if (increasedAmountLeft)
                {
                    _screenManager.EffectsManager.CreateEffectGeneric_Stationary(_HUD_BombPosition, _bombsLeftString, Color.Wheat);
                }
            }
        }

        /// <summary>
        /// Unlike bombs, these count setters only refresh the cached HUD text. Callers that want a
        /// floating number, such as AddPickupItem, create it themselves after the assignment.
        /// </summary>
        private int _disintsLeft
        {
            get { return _disintsLeft_Backer; }
            set
            {
                _disintsLeft_Backer = value;
                _disintsLeftString = "x " + _disintsLeft_Backer.ToString();
            }
        }

        private int _ropesLeft
        {
            get { return _ropesLeft_Backer; }
            set
            {
                _ropesLeft_Backer = value;
                _ropesLeftString = "x " + _ropesLeft_Backer.ToString();
            }
        }

        private int _gatlingsLeft
        {
            get { return _gatlingsLeft_Backer; }
            set
            {
                _gatlingsLeft_Backer = value;
                _gatlingsLeftString = "x " + _gatlingsLeft_Backer.ToString();
            }
        }

        private int _slingshotsLeft
        {
            get { return _slingshotsLeft_Backer; }
            set
            {
                _slingshotsLeft_Backer = value;
                _slingshotsLeftString = "x " + _slingshotsLeft_Backer.ToString();
            }
        }

        /// <summary>
        /// The setter writes the repository's CurrentLevelNumber and builds the title string. It
        /// reads CurrentLevelTitle, so LoadContent assigns this property only after
        /// _currentLevelTitle has been set. For example, level 12 with title "Bridge" gives "12.
        /// Bridge".
        /// </summary>
        private int _currentLevelNumber
        {
            get { return _currentLevelNumber_Backer; }
            set
            {
                _currentLevelNumber_Backer = value;

                this.ScreenManager.LevelRepository.CurrentLevelNumber = value;

                // Set level title
                _currentLevelNumberString = _currentLevelNumber_Backer.ToString() + ". " + CurrentLevelTitle;
            }
        }

        /// <summary>
        /// Derived from the current number. It is used to unlock, load or check the lock state of
        /// the following level.
        /// </summary>
        private int _nextLevelNumber
        {
            get { return _currentLevelNumber + 1; }
        }

        public string CurrentLevelTitle
        {
            get { return _currentLevelTitle; }
        }

        public LevelStatus LevelStatus
        {
            get { return _levelStatus; }
        }

        /// <summary>
        /// Private setter that every status change goes through. The public LevelStatus property is
        /// read-only.
        /// </summary>
        private LevelStatus _levelStatus
        {
            get { return _levelStatus_Backer; }
            set
            {
                _levelStatus_Backer = value;
            }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// The level number goes into the backing field directly, so neither the repository nor the
        /// title string is touched here. LoadContent later re-assigns the property once the level
        /// title is known.
        /// </summary>
        public GameplayScreen(int level)
        {
            // Both screen transitions take 0.4 s. TransitionPosition and TransitionAlpha, used by
            // Draw and the HUD title, move over this time.
            TransitionOnTime = TimeSpan.FromSeconds(0.4d);
            TransitionOffTime = TimeSpan.FromSeconds(0.4d);

            _currentLevelNumber_Backer = level;
        }

        #endregion Constructor

        #region Initialize

        /// <summary>
        /// Must run before LoadContent. It creates the simulator, flipper list and play timer that
        /// the loading steps fill or use.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Configure camera
            _camera.ConfigureForGameplayUsage();

            // Camera input follows the controlling player, and falls back to player one when the
            // screen has none.
            if (this.ControllingPlayer.HasValue == true)
            {
                _camera.ActivePlayerIndex = this.ControllingPlayer.Value;
            }
            else
            {
                _camera.ActivePlayerIndex = PlayerIndex.One;
            }

            // Reset level status
            _levelStatus = LevelStatus.Playing;

            // PhysicsSimulator
            PhysicsSimulator = new PhysicsSimulator(new Vector2(0, 145));

            // The narrow-phase collider comes from the options screen. The remaining values tune
            // the solver: a 0.05 bias factor for position correction, 10 iterations, at most 4
            // contacts detected and 2 resolved, 0.1 allowed penetration, and minimum friction
            // mixing between touching geoms.
            PhysicsSimulator.NarrowPhaseCollider = OptionsMenuScreen.FarseerNarrowPhaseCollider;
            PhysicsSimulator.BiasFactor = 0.05f;
            PhysicsSimulator.Iterations = 10;
            PhysicsSimulator.MaxContactsToDetect = 4;
            PhysicsSimulator.MaxContactsToResolve = 2;
            PhysicsSimulator.AllowedPenetration = 0.1f;
            PhysicsSimulator.FrictionType = FrictionType.Minimum;

            // Debug view of the simulator, with its performance panel offset and edge drawing on.
            // Draw hides level art whenever the simulator's diagnostics are enabled.
            PhysicsSimulatorView = new PhysicsSimulatorView(PhysicsSimulator);
            PhysicsSimulatorView.PerformancePanelTopLeftOffset = new Vector2(180, -50);
            PhysicsSimulatorView.EnableEdgeView = true;

            // Bombs
            _bombsBurning = 0;

            // Effects
            _screenManager.EffectsManager.DeleteAllEffects();
            _screenManager.EffectsManagerMenus.DeleteAllEffects();

            // Play timer
            _playTimer = new PlayTimer(Dashboard.HUD_PlayTimerLocation, this, _screenManager);
            // The timer is loaded with a simple fade but hidden until the first weapon use.
            // EventOnLevelTimedOut is static, so Dispose must remove this handler, or the screen
            // stays referenced and still reacts to later levels' timeouts.
            _playTimer.Load(null, null, AppearanceType.SimpleFade, 2);

            _playTimer.IsVisible = false;
            PlayTimer.EventOnLevelTimedOut += OnPlayTimer_LevelTimedOut;

            // Bloom
            _bloomComponent = ((BloomComponent)(Game1.GameServices.GetService(typeof(BloomComponent))));
            _bloomComponent.Visible = false;

            // Flippers
            _flippers = new List<Block>(2);

            // Rumble hardware
            if (this.ControllingPlayer.HasValue
                && _screenManager.UseMouse == false
                && _screenManager.UseRumble == true)
            {
                _rumbleManager = new RumbleManager(ControllingPlayer.Value);
            }
            else
            {
                _rumbleManager = null;
            }
        }

        private void OnWeldJoint_Broke(object sender, EventArgs e)
        {
        }

        #endregion Initialize

        #region LoadContent

        /// <summary>
        /// Order matters throughout: the threshold reads _successIsInstant, chains and welds look
        /// up bodies created from the Main and Ground layers, weapon slots read the pickup types,
        /// and most layer lookups must finish before the final RemoveAll prunes non-"Draw" layers.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            // Failure blocks
            Actor.EventFailureBlockCollision += OnActor_FailureBlockCollision;

            // Load textures
            _blankTexture = this.ScreenManager.ContentManager.Load<Texture2D>(@"Content/Textures/System/blank1x1");
            _ropeHUDTexture = this.ScreenManager.ContentManager.Load<Texture2D>(@"Content/Textures/HUD/rope_hudB");
            _disintHUDTexture = this.ScreenManager.ContentManager.Load<Texture2D>(@"Content/Textures/HUD/disint_hudB");
            _gatlingHUDTexture = this.ScreenManager.ContentManager.Load<Texture2D>(@"Content/Textures/HUD/gatling_hudB");
            _slingshotHUDTexture = this.ScreenManager.ContentManager.Load<Texture2D>(@"Content/Textures/HUD/sling_hudB");
            _wipeoutHUDTexture = this.ScreenManager.ContentManager.Load<Texture2D>(@"Content/Textures/Menus/GoldStar");
            _inactivityControllerDebugTexture = DrawingHelper.CreateRectangleTexture(this.ScreenManager.GraphicsDevice, 25, 25, Color.White, Color.Black);

            // A 256-pixel alpha gradient. Draw tints it with the lower sky colour over a clear in
            // the upper colour, and it is dropped when both colours match.
            _gradientSkyTexture = DrawingHelper.CreateGradientTextureAlpha(this.ScreenManager.GraphicsDevice, 256);

            // Chain textures
            _chainTextureFront = this.ScreenManager.ContentManager.Load<Texture2D>(@"Content/Textures/Levels/BridgeFront");
            // Origins are set to the texture centres, so chain links and fronts rotate around the
            // body position they are drawn at.
            _chainTextureFrontOrigin = new Vector2(_chainTextureFront.Width / 2f, _chainTextureFront.Height / 2f);

            _chainTextureLink = this.ScreenManager.ContentManager.Load<Texture2D>(@"Content/Textures/Levels/BridgeLink");
            _chainTextureLinkOrigin = new Vector2(_chainTextureLink.Width / 2f, _chainTextureLink.Height / 2f);

            // Various line brushes for debugs and meters
            _lineBrushPurple = new LineBrush(5, Color.Purple);
            _lineBrushPurple.Load(Game1.GraphicsDevice);

            _lineBrushYellow = new LineBrush(5, Color.Yellow);
            _lineBrushYellow.Load(Game1.GraphicsDevice);

            // Load Weapons (Content sets are separated only to avoid large Load() statements)
            Slingshot.Load(this.ScreenManager.ContentManager);
            // The slingshot's shared content is loaded once here before any Slingshot is built in
            // HandlePlayerInput.
            _bulletHoleManager = new BulletHoleManager(50, this, _screenManager);

            // Load shaders
            _waterEffect = this.ScreenManager.ContentManager.Load<Effect>(@"Content/Shaders/Water");

            // Track cursor for camera
            _camera.TrackingBody = _cursor.Body;

            // Rope audio
            _ropeAudioTimer = 0.5f;

            // Test if editing via GLEED
            if (Game1.LevelFilename == "")
            {
                // Load the level and filename
                _level = Level.FromFile(this.ScreenManager.LevelRepository.GetLevelFilename(_currentLevelNumber), this.ScreenManager.ContentManager);

                // Store last played level number
                this.ScreenManager.LevelRepository.LevelLastPlayed = _currentLevelNumber;
            }
            else
            {
                // Load the level and filename
                _level = Level.FromFile(Game1.LevelFilename, this.ScreenManager.ContentManager);
            }

            // Setup background and foreground
            _skyUpperColor = Color.White;
            _skyLowerColor = Color.White;
            string backgroundFilename = null;
            // "Background" names a separate level file whose layers sit under this level's own
            // layers.
            _level.GetCustomProperty("Background", ref backgroundFilename);

            Level staticBackgroundLevel;
            string weatherString;

            if (backgroundFilename != null)
            {
                // Load level story from file and insert at bottom of all layers.
                // This means it is the first/bottom most drawn layer.
                // Remaining layers from level will continue on top as normal.
                staticBackgroundLevel = Level.FromFile(this.ScreenManager.LevelRepository.GetBackgroundFilename(backgroundFilename), this.ScreenManager.ContentManager);
                // Inserting at index 0 makes the background layers the first ones drawn, so the
                // level's own layers cover them.
                _level.Layers.InsertRange(0, staticBackgroundLevel.Layers);

                // Background - Read sky gradient properties
                staticBackgroundLevel.GetCustomProperty("SkyUpperColor", ref _skyUpperColor);
                staticBackgroundLevel.GetCustomProperty("SkyLowerColor", ref _skyLowerColor);
                // Equal colours make the gradient invisible, so the texture is dropped and Draw
                // only clears with the upper colour.
                if (_skyLowerColor == _skyUpperColor)
                {
                    _gradientSkyTexture = null;
                }

                // Background - Read weather effect
                weatherString = string.Empty;
                _levelWeatherParticleEffectType = null;
                // Enum.IsDefined compares names case-sensitively, so the property must match an
                // enum name exactly even though the parse that follows ignores case. Any other
                // value leaves the level without background weather.
                if (staticBackgroundLevel.GetCustomProperty("Weather", ref weatherString) && Enum.IsDefined(typeof(ParticleEffectType), weatherString) == true)
                {
                    _levelWeatherParticleEffectType = (ParticleEffectType)Enum.Parse(typeof(ParticleEffectType), weatherString, true);
                    _levelHasWeather = true;
                }
            }
            else
            {
                // Background - Read sky gradient properties
                _level.GetCustomProperty("SkyUpperColor", ref _skyUpperColor);
                _level.GetCustomProperty("SkyLowerColor", ref _skyLowerColor);
            }

            // Level - Read weather effect
            if (_levelHasWeather == false)
            {
                weatherString = string.Empty;
                _levelWeatherParticleEffectType = null;
                if (_level.GetCustomProperty("Weather", ref weatherString) && Enum.IsDefined(typeof(ParticleEffectType), weatherString) == true)
                {
                    _levelWeatherParticleEffectType = (ParticleEffectType)Enum.Parse(typeof(ParticleEffectType), weatherString, true);
                    _levelHasWeather = true;
                }
            }

            // Set level title
            this._currentLevelTitle = _level.Name;
            _currentLevelNumber = _currentLevelNumber_Backer;

            // Layout view
            _isPortrait = false;
            _level.GetCustomProperty("IsPortrait", ref _isPortrait);
            if (_isPortrait == true)
            {
                _camera.MinPosition = Dashboard.CameraTopLeftClamp_Portrait;
                _camera.MaxPosition = Dashboard.CameraBottomRightClamp_Portrait;
            }
            else
            {
                _camera.MinPosition = Dashboard.CameraTopLeftClamp_Landscape;
                _camera.MaxPosition = Dashboard.CameraBottomRightClamp_Landscape;
            }

            // Freeze at start
            bool freezeAtStart = false;
            // A frozen start disables the simulator. ActivatePhysicsAndTimerAndResetComboCounter
            // enables it again on the first weapon or flipper use.
            _level.GetCustomProperty("FreezeAtStartup", ref freezeAtStart);
            PhysicsSimulator.Enabled = !freezeAtStart;

            // Instant success
            _successIsInstant = false;
            _level.GetCustomProperty("SuccessIsInstant", ref _successIsInstant);

            // Freeze at end
            _freezeAtFinish = false;
            _level.GetCustomProperty("FreezeAtFinish", ref _freezeAtFinish);

            // No dancing (Some levels require perfect stability)
            _levelHasNoDancing = false;
            _level.GetCustomProperty("NoDancing", ref _levelHasNoDancing);

            // Load Threshold
            LoadContent_Threshold();

            // Is finale
            _levelIsFinale = false;
            _level.GetCustomProperty("IsFinalLevel", ref _levelIsFinale);

            // Load MainBlocks and GroundBlocks
            LoadContent_MainBlocks();
            LoadContent_GroundBlocks();

            // Load foreground layer
            _foregroundLayer = _level.GetLayerByName("Draw_Foreground");

            // Load Weld and Chains (must load after ALL blocks)
            LoadContent_ChainsWelds();

            // Load Messages
            LoadContent_Messages();

            // Load Pickups
            LoadContent_Pickups();

            // Load Weapons and associated HUD sprites
            // (This must be done after LoadContent_Pickups() because
            // pickups will enable any weapons that were missing
            // pre-start).
            LoadContent_WeaponsAndHUDSprites();

            // Load Flora
            LoadContent_Flora();

            // Load letterblock messages for various situations
            LoadContent_LetterBlockMessages();

            // Load BackgroundScrollers
            LoadContent_DrawForegroundLayers();

            // Water level and colour
            LoadContent_Water();

            // Load Music
            LoadContent_Music();

            // Remove all objects that should not be drawn over actors
            _level.Layers.RemoveAll(Level.DoesNotBeginWithDraw);
        }

        /// <summary>
        /// Chooses a playlist by level band: 1–10 Intro, 11–20 Lighthearted_01, 21–30
        /// Lighthearted_02, 31–39 Dark, 40 Final and 41 Finale. Any higher number keeps the Intro
        /// default, so level 25 gets Lighthearted_02 and level 50 gets Intro.
        /// </summary>
        private void LoadContent_Music()
        {
            PlaylistStyle playlist = PlaylistStyle.Intro;
            if (_currentLevelNumber <= 10)
            {
                playlist = PlaylistStyle.Intro;
            }
            else if (_currentLevelNumber <= 20)
            {
                playlist = PlaylistStyle.Lighthearted_01;
            }
            else if (_currentLevelNumber <= 30)
            {
                playlist = PlaylistStyle.Lighthearted_02;
            }
            else if (_currentLevelNumber <= 39)
            {
                playlist = PlaylistStyle.Dark;
            }
            else if (_currentLevelNumber <= 40)
            {
                playlist = PlaylistStyle.Final;
            }
            else if (_currentLevelNumber <= 41)
            {
                playlist = PlaylistStyle.Finale;
            }

            _screenManager.AudioManager.EnableSongsAndCheckTracks(playlist);
        }

        /// <summary>
        /// Adds a single tutorial message when the level title exactly matches one of these seven
        /// strings, and none otherwise. DrawMessages picks the text and layout from the message ID,
        /// so Position is left at zero here.
        /// </summary>
        private void LoadContent_Messages()
        {
            if (_currentLevelTitle == "Familiar Tools")
            {
                LevelMessage message;
                message = new LevelMessage();
                message.MessageID = MessageID.Lesson1;
                message.Position = Vector2.Zero;
                _levelMessages.Add(message);
            }
            else if (_currentLevelTitle == "Two Gerbils One Cup")
            {
                LevelMessage message;
                message = new LevelMessage();
                message.MessageID = MessageID.Lesson2;
                message.Position = Vector2.Zero;
                _levelMessages.Add(message);
            }
            else if (_currentLevelTitle == "Gerbil Go Down duh Hole")
            {
                LevelMessage message;
                message = new LevelMessage();
                message.MessageID = MessageID.Lesson3;
                message.Position = Vector2.Zero;
                _levelMessages.Add(message);
            }
            else if (_currentLevelTitle == "Passing Planks")
            {
                LevelMessage message;
                message = new LevelMessage();
                message.MessageID = MessageID.Lesson4;
                message.Position = Vector2.Zero;
                _levelMessages.Add(message);
            }
            else if (_currentLevelTitle == "Champagne and Belvedere")
            {
                LevelMessage message;
                message = new LevelMessage();
                message.MessageID = MessageID.Lesson5;
                message.Position = Vector2.Zero;
                _levelMessages.Add(message);
            }
            else if (_currentLevelTitle == "I'd Hit That")
            {
                LevelMessage message;
                message = new LevelMessage();
                message.MessageID = MessageID.Lesson6;
                message.Position = Vector2.Zero;
                _levelMessages.Add(message);
            }
            else if (_currentLevelTitle == "House of Chain")
            {
                LevelMessage message;
                message = new LevelMessage();
                message.MessageID = MessageID.Lesson7;
                message.Position = Vector2.Zero;
                _levelMessages.Add(message);
            }
        }

        /// <summary>
        /// Sets the weapon counts and enabled flags, lays out the HUD slots and builds the HUD
        /// sprites. Counts come from level properties, pickups can enable a weapon that starts at
        /// zero, and the machine-gun option turns every level into a gatling level.
        /// </summary>
        private void LoadContent_WeaponsAndHUDSprites()
        {
            _bombsEnabled = false;
            _ropesEnabled = false;
            _disintsEnabled = false;
            _gatlingsEnabled = false;
            _slingshotsEnabled = false;
            // Zeroing through the setters also rebuilds every cached "x 0" string, so weapons
            // without a property still have HUD text.
            _bombsLeft = 0;
            _ropesLeft = 0;
            _disintsLeft = 0;
            _gatlingsLeft = 0;
            _slingshotsLeft = 0;
            // Each weapon property is a vector whose X holds the starting count. Only the bomb
            // vector's Y is read, as the regeneration flag.
            Vector2 bombs = Vector2.Zero;
            Vector2 ropes = Vector2.Zero;
            Vector2 disints = Vector2.Zero;
            Vector2 gatlings = Vector2.Zero;
            Vector2 slingshots = Vector2.Zero;
            if (_level.GetCustomProperty("Bombs", ref bombs) == true)
            {
                // The backing value is pushed high first so the following assignment looks like a
                // decrease. That keeps the setter from floating a "+bombs" number at the start of
                // the level.
                _bombsLeft_Backer = 1000;
                _bombsLeft = (int)bombs.X;
                // The starting count becomes the cap that regeneration refills to.
                _bombsMaximum = _bombsLeft;

                // Check X and Y properties
                if ((int)bombs.Y == -1)
                {
                    _bombsRegenerate = true;
                }
                else
                {
                    _bombsRegenerate = false;
                }
            }
            if (_level.GetCustomProperty("Ropes", ref ropes) == true)
            {
                _ropesLeft = (int)ropes.X;
            }
            if (_level.GetCustomProperty("Disints", ref disints) == true)
            {
                _disintsLeft = (int)disints.X;
            }
            if (_level.GetCustomProperty("Gatlings", ref gatlings) == true)
            {
                _gatlingsLeft = (int)gatlings.X;
            }
            if (_level.GetCustomProperty("Slingshots", ref slingshots) == true)
            {
                _slingshotsLeft = (int)slingshots.X;
            }
            // A positive starting count enables a weapon. Zero or a negative value leaves it off
            // unless a pickup or the option turns it on below.
            if (_bombsLeft > 0)
            {
                // Enable bombs
                _bombsEnabled = true;
            }
            if (_ropesLeft > 0)
            {
                // Enable ropes
                _ropesEnabled = true;
            }
            if (_disintsLeft > 0)
            {
                // Enable disints
                _disintsEnabled = true;
            }
            if (_gatlingsLeft > 0)
            {
                // Enable gatlings
                _gatlingsEnabled = true;
            }
            if (_slingshotsLeft > 0)
            {
                // Enable slingshots
                _slingshotsEnabled = true;
            }

            // Check for bomb pickups
            if (_pickupTypesUsed != null)
            {
                foreach (PickupType type in _pickupTypesUsed)
                {
                    if (type == PickupType.Bomb)
                    {
                        // Enable bombs
                        _bombsEnabled = true;
                    }
                    if (type == PickupType.Rope)
                    {
                        // Enable ropes
                        _ropesEnabled = true;
                    }
                    if (type == PickupType.Disintegrator)
                    {
                        // Enable disint
                        _disintsEnabled = true;
                    }
                    if (type == PickupType.Slingshot)
                    {
                        // Enable slingshot
                        _slingshotsEnabled = true;
                    }
                    if (type == PickupType.Gatling)
                    {
                        // Enable gatling
                        _gatlingsEnabled = true;
                    }
                }
            }

            // Check for gatling override in Options
            if (_screenManager.UseMachineGun == true)
            {
                _gatlingsEnabled = true;
            }

            // Check for gatling override
            if (_gatlingsEnabled == true)
            {
                _bombsLeft = 0;
                _bombsMaximum = 0;
                _bombsRegenerate = false;
                _bombsEnabled = false;

                if (_gatlingsLeft <= 0)
                {
                    // Give player 999 gatlings if level allows no bombs but player picked up a gatling. The designer forgot to allow gatlings OR they failed to pickup a gatling and missed the autoenable code above.
                    _gatlingsLeft = 999;
                }
            }

            // Set HUD locations
            float X = 180;
            float Y = 80;
            if (_bombsEnabled == true || _gatlingsEnabled == true)
            {
                _HUD_BombPosition = new Vector2(X, Y);
                Y += 50;
            }

            if (_ropesEnabled == true)
            {
                _HUD_RopePosition = new Vector2(X, Y);
                Y += 50;
            }

            if (_disintsEnabled == true)
            {
                _HUD_DisintPosition = new Vector2(X, Y);
                Y += 50;
            }

            // The slingshot always takes the next free slot, whether or not slingshots are
            // enabled.
            _HUD_SlingshotPosition = new Vector2(X, Y);

            // Bomb sprite
            _spriteBomb = new Sprite("hud bomb", ExpressionState.None, _HUD_BombPosition.X - 25, _HUD_BombPosition.Y + 25, 1, this, _screenManager);
            _spriteBomb.Load(_screenManager.bombTexture, null, AppearanceType.Bounce);
            _spriteBomb.SetFade(1);
            _spriteBomb.IsVisible = true;

            // Bomb Infinity Sprite
            _spriteBombInfinite = new Sprite("hud bomb inf", ExpressionState.None, _HUD_BombPosition.X - 25, _HUD_BombPosition.Y + 25, 1, this, _screenManager);
            _spriteBombInfinite.Load(_screenManager.bombInfiniteTexture, null, AppearanceType.Bounce);
            _spriteBombInfinite.SetFade(1);
            _spriteBombInfinite.IsVisible = true;

            // Rope sprite
            _spriteRope = new Sprite("hud rope", ExpressionState.None, _HUD_RopePosition.X - 25, _HUD_RopePosition.Y + 35, 1, this, _screenManager);
            _spriteRope.Load(_ropeHUDTexture, null, AppearanceType.Bounce);
            _spriteRope.SetFade(1);
            _spriteRope.IsVisible = true;

            // Disint sprite
            _spriteDisint = new Sprite("hud disint", ExpressionState.None, _HUD_DisintPosition.X - 25, _HUD_DisintPosition.Y + 40, 1, this, _screenManager);
            _spriteDisint.Load(_disintHUDTexture, null, AppearanceType.Bounce);
            _spriteDisint.SetFade(1);
            _spriteDisint.IsVisible = true;

            // Slingshot sprite
            _spriteSlingshot = new Sprite("hud slingshot", ExpressionState.None, _HUD_SlingshotPosition.X - 25, _HUD_SlingshotPosition.Y + 40, 1, this, _screenManager);
            _spriteSlingshot.Load(_slingshotHUDTexture, null, AppearanceType.Bounce);
            _spriteSlingshot.SetFade(1);
            _spriteSlingshot.IsVisible = true;
        }

        /// <summary>
        /// Builds the success region from the Main layer's "Threshold" rectangle and, if present, a
        /// fail region from "ThresholdFail". Stillness checking defaults to on and the judging time
        /// to 6 s, and both regions share these values.
        /// </summary>
        private void LoadContent_Threshold()
        {
            bool needsStillness = true;
            _level.GetCustomProperty("SuccessNeedsStillnessCheck", ref needsStillness);
            float thresholdFailureTime = 6; // seconds needed to judge as success or failure.
            _level.GetCustomProperty("FailureTime", ref thresholdFailureTime);

            RectangleItem thresholdRectangle = (RectangleItem)_level.GetLayerByName("Main").GetItemByName("Threshold");
            bool isRectangle = false;
            thresholdRectangle.GetCustomProperty("IsRectangle", ref isRectangle);

            // The leading true marks this as the success region; the fail region below passes
            // false.
            Threshold threshold = new Threshold(true, new Vector2(thresholdRectangle.Position.X, thresholdRectangle.Position.Y), thresholdRectangle.Width, thresholdRectangle.Height, isRectangle, needsStillness, _successIsInstant, thresholdFailureTime, this.PhysicsSimulator, this, this.ScreenManager);
            threshold.Load(null, null);
            _threshold = threshold;
            _actors.Add(threshold);

            // Static events, removed again in Dispose.
            Threshold.EventOnLevelFailed += OnThreshold_LevelFailed;
            Threshold.EventOnLevelPassed += OnThreshold_LevelPassed;

            RectangleItem thresholdFailRectangle = (RectangleItem)_level.GetLayerByName("Main").GetItemByName("ThresholdFail");
            if (thresholdFailRectangle != null)
            {
                bool isRectangleFail = false;
                thresholdFailRectangle.GetCustomProperty("IsRectangle", ref isRectangleFail);

                Threshold thresholdFail = new Threshold(false, new Vector2(thresholdFailRectangle.Position.X, thresholdFailRectangle.Position.Y), thresholdFailRectangle.Width, thresholdFailRectangle.Height, isRectangleFail, needsStillness, _successIsInstant, thresholdFailureTime, this.PhysicsSimulator, this, this.ScreenManager);
                thresholdFail.Load(null, null);
                _thresholdFail = thresholdFail;
                _actors.Add(thresholdFail);
            }
        }

        /// <summary>
        /// Takes the first rectangle in the Water layer as the water line and colour. With no Water
        /// layer the level is 0, and Draw then skips water entirely because it requires a positive
        /// level.
        /// </summary>
        private void LoadContent_Water()
        {
            Layer layerWater = _level.GetLayerByName("Water");
            if (layerWater == null)
            {
                _waterLevel = 0;
                return;
            }
            foreach (Item item in layerWater.Items)
            {
                if (item is RectangleItem)
                {
                    RectangleItem r = item as RectangleItem;
                    _waterLevel = r.Position.Y;
                    _waterColor = r.FillColor;
                    break;
                }
            }
        }

        /// <summary>
        /// Collects the "Draw_Foreground_" layers into _foregroundLayers before removing them from
        /// the level list. A layer named exactly "Draw_Foreground" does not match the prefix and
        /// stays in the level.
        /// </summary>
        private void LoadContent_DrawForegroundLayers()
        {
            // Setup layers that should be in foreground
            foreach (Layer layer in _level.Layers)
            {
                if (layer.Name.StartsWith("Draw_Foreground_") == true)
                {
                    _foregroundLayers.Add(layer);
                }
            }

            // Remove all objects that will be drawn in the foreground
            _level.Layers.RemoveAll(Level.DoesBeginWithDraw_Foreground_);
        }

        /// <summary>
        /// Phrase pools that the letter-block payloads pick from at random.
        /// </summary>
        private void LoadContent_LetterBlockMessages()
        {
            // Sign Block Messages
            this.LetterBlockMessage_Failure = new List<string>
            {
                "Loser :-(",
                "Failed :o(",
                "Abject Failure"
            };
            this.LetterBlockMessage_Wipeout = new List<string>
            {
                "Awesome :-)",
                "Well done!",
                "Yippee :-)",
                "You rock!",
                "Gerbil Wizard"
            };
            this.LetterBlockMessage_Hurry = new List<string>
            {
                "No rush...",
                "Hurry up!",
                "Press Y :-)"
            };
            this.LetterBlockMessage_HurryMore = new List<string>
            {
                "Do it!",
                "C'mon!"
            };
        }

        /// <summary>
        /// Turns the Flora layer's textures into Flora actors, then attaches any path in that layer
        /// to the flora it starts or ends on as a waypoint route. A level without a Flora layer
        /// skips this step.
        /// </summary>
        private void LoadContent_Flora()
        {
            Layer layerFlora = _level.GetLayerByName("Flora");
            if (layerFlora == null)
            {
                return;
            }

            List<PathItem> floraPaths = new List<PathItem>();

            // Iterate through layer Items (possible Flora)
            foreach (Item item in layerFlora.Items)
            {
                if (item is TextureItem)
                {
                    // Get original textureItem
                    TextureItem textureItem = (TextureItem)item;

                    float X = textureItem.Position.X;
                    float Y = textureItem.Position.Y;

                    // Determine texture as a FloraType
                    FloraType type = GetFloraType(textureItem.texture_filename);

                    // Get custom properties save placeholders
                    float bombForce = 33000;
                    item.GetCustomProperty("BombForce", ref bombForce);

                    // Create Flora
                    Flora flora = new Flora(textureItem.Name, X, Y, type, bombForce, textureItem.Scale, textureItem.Rotation, PhysicsSimulator, this, this.ScreenManager);
                    flora.Load(textureItem.texture, null);
                    // Linking the body back to its actor lets collision code reach the Flora from
                    // the body.
                    flora.Body.ActorOwningThisBody = flora;
                    _actors.Add(flora);
                }

                if (item is PathItem)
                {
                    floraPaths.Add((PathItem)item);
                }
            }

            // Iterate through paths attached to possible flora
            foreach (PathItem pathItem in floraPaths)
            {
                // Match TextureItem to Flora and attach FloraPath

                // Find world location for both path ends.
                Vector2 start = pathItem.Position;
                Vector2 startLocal = Vector2.Zero;
                // The route uses the path's first point and its last world point, so a
                // multi-segment path still attaches by its two ends.
                Vector2 end = pathItem.WorldPoints[pathItem.WorldPoints.Length - 1];
                Vector2 endLocal = Vector2.Zero;

                // Match location to possible flora
                TextureItem sourceFlora = _level.GetLayerByName("Flora").GetTextureItemByIntersectingPoint(start, ref startLocal);
                TextureItem destinationflora = _level.GetLayerByName("Flora").GetTextureItemByIntersectingPoint(end, ref endLocal);

                // Create WaypointController for Flora
                // Get custom properties save placeholders
                float speed = 20;
                pathItem.GetCustomProperty("Speed", ref speed);

                float initialDelay = 0;
                pathItem.GetCustomProperty("InitialDelay", ref initialDelay);

                float endDelay = 0;
                pathItem.GetCustomProperty("EndDelay", ref endDelay);

                bool wrapAtEnd = true;
                pathItem.GetCustomProperty("WrapAtEnd", ref wrapAtEnd);

                Actor pathFlora = null;
                bool isReverse = false;
                // A flora under the start point wins. A flora only under the end point gets the
                // waypoints reversed, so it still moves away from where it sits; a path touching
                // neither is logged and skipped.
                if (sourceFlora != null)
                {
                    pathFlora = _actors.GetActorWithBodyTag(sourceFlora.Name);
                    isReverse = false;
                }
                else if (destinationflora != null)
                {
                    pathFlora = _actors.GetActorWithBodyTag(destinationflora.Name);
                    isReverse = true;
                }
                else
                {
                    string message = "GLEED: Flora Path with tag " + pathItem.Name + " is not attached to any Flora, it is not being created";
                    Logging.WriteLine(message);
                    continue;
                }

                // Prepare waypoints
                if (pathFlora != null && pathFlora is Flora)
                {
                    Flora f = pathFlora as Flora;

                    List<Vector2> waypoints = new List<Vector2>(4);
                    foreach (Vector2 point in pathItem.WorldPoints)
                    {
                        waypoints.Add(point);
                    }
                    if (isReverse == true)
                    {
                        waypoints.Reverse();
                    }

                    // End behaviour
                    WaypointEndBehaviour endBehaviour = WaypointEndBehaviour.Reverse;
                    if (wrapAtEnd == true)
                    {
                        endBehaviour = WaypointEndBehaviour.Wrap;
                    }

                    // Set WaypointController for Flora
                    f.WaypointController = new WaypointController(f.Position, initialDelay, waypoints, speed, endBehaviour, endDelay);
                }
            }
        }

        /// <summary>
        /// Maps a texture file name to a flora kind. Both toad textures give Toad, and any other
        /// name falls back to Watermelon.
        /// </summary>
        private FloraType GetFloraType(string textureFilename)
        {
            // Determine the flora type based on loaded texture

            switch (textureFilename)
            {
                case "GrassProps-B.png":
                    return FloraType.Watermelon;

                case "GrassProps-C.png":
                    return FloraType.Pumpkin;

                case "MountProps-A.png":
                    return FloraType.Penguin;

                case "HeavPen.png":
                    return FloraType.HeavenPenguin;

                case "IslePropsAsm.png":
                    return FloraType.Skull;

                case "IslePropsBsm.png":
                    return FloraType.Chest;

                case "ToadBlockA.png":
                    return FloraType.Toad;

                case "ToadBlockB.png":
                    return FloraType.Toad;

                default:
                    return FloraType.Watermelon;
            }
        }

        /// <summary>
        /// Creates a Pickup at the centre of each rectangle in the Pickups layer. _pickupTypesUsed
        /// is only created when this layer exists, which is why the weapon loader checks it for
        /// null.
        /// </summary>
        private void LoadContent_Pickups()
        {
            Layer layerPickups = _level.GetLayerByName("Pickups");
            if (layerPickups == null)
            {
                return;
            }

            _pickupTypesUsed = new List<PickupType>(2);

            foreach (Item item in layerPickups.Items)
            {
                if (item is RectangleItem)
                {
                    // Get item
                    RectangleItem r = (RectangleItem)item;

                    // Get centre point for Pickup
                    float centreX = r.Position.X + 0.5f * r.Width;
                    float centreY = r.Position.Y + 0.5f * r.Height;

                    // Get custom properties
                    PickupType type = PickupType.Bomb;
                    string pickupTypeString = null;
                    // Only pickups with an explicit "PickupType" are recorded for weapon enabling;
                    // one without the property is still created as a Bomb pickup. Enum.Parse
                    // ignores case here.
                    if (r.GetCustomProperty("PickupType", ref pickupTypeString) == true)
                    {
                        type = (PickupType)Enum.Parse(typeof(PickupType), pickupTypeString, true);
                        _pickupTypesUsed.Add(type);
                    }

                    // Create Pickup
                    Pickup pickup = new Pickup(r.Name, centreX, centreY, type, this.PhysicsSimulator, this, this.ScreenManager);
                    pickup.Load(null, null);
                    _actors.Add(pickup);
                }
            }
        }

        /// <summary>
        /// Creates physics chains for "Chain_" paths and weld joints for "Weld_" paths gathered by
        /// LoadContent_MainBlocks. Each path end is matched to a block in Main first and then
        /// Ground, and joints are made to the bodies of the actors found.
        /// </summary>
        private void LoadContent_ChainsWelds()
        {
            foreach (PathItem pathItem in _chainListAsPathItem)
            {
                // Find world location for both path ends.
                Vector2 start = pathItem.Position;
                Vector2 startLocal = Vector2.Zero;
                // Only the first segment is used: the end is world point 1, whatever points follow
                // it.
                Vector2 end = pathItem.WorldPoints[1];
                Vector2 endLocal = Vector2.Zero;

                // Iterate through items to check if :
                // a)the pathItem origin point intersects any blocks
                // b)the pathitem destination point intersects any blocks
                // c)And save those blocks as objects
                RectangleItem sourceBlock = _level.GetLayerByName("Main").GetRectItemByIntersectingPoint(start, ref startLocal);
                RectangleItem destinationBlock = _level.GetLayerByName("Main").GetRectItemByIntersectingPoint(end, ref endLocal);
                if (sourceBlock == null)
                {
                    sourceBlock = _level.GetLayerByName("Ground").GetRectItemByIntersectingPoint(start, ref startLocal);
                }
                if (destinationBlock == null)
                {
                    destinationBlock = _level.GetLayerByName("Ground").GetRectItemByIntersectingPoint(end, ref endLocal);
                }

                // Custom properties
                Color lineColor = Dashboard.GameDefaultPrimitiveBorderColor;
                pathItem.GetCustomProperty("BorderColor", ref lineColor);

                // Breakpoint
                float breakpoint = float.MaxValue;
                pathItem.GetCustomProperty("Breakpoint", ref breakpoint);

                // Chain mass
                float mass = 0.2f;
                pathItem.GetCustomProperty("Mass", ref mass);

                // Ignore during Finale levels (Custom property is inside some chains)
                bool isIgnoredByThreshold = true;
                pathItem.GetCustomProperty("IsIgnoredByThreshold", ref isIgnoredByThreshold);

                // Calculate direction, because chain creation will fail if ends are too close together
                Vector2 direction = end - start;
                direction.Normalize();
                direction = direction * 20f;
                start = start + direction;
                Vector2 endChainEarly = end - direction;

                // Fail because chain is too short
                if (Vector2.Distance(start, endChainEarly) < 20)
                {
                    string message = "GLEED: Chain with tag " + pathItem.Name + " is too short, it is not being created";
                    Logging.WriteLine(message);
                    continue;
                }

                // Create chain
                Path path = ComplexFactory.Instance.CreateChain(PhysicsSimulator, start, endChainEarly, 20.0f, 10f, mass, false, false, LinkType.RevoluteJoint, isIgnoredByThreshold);
                path.CreateGeoms(PhysicsSimulator, 1);
                _chainListAsPath.Add(path);

                // Connect chain to source block
                if (sourceBlock != null)
                {
                    // The block body is found by the rectangle's name as body tag. The joint is
                    // anchored at the body position plus the start point's local offset inside the
                    // rectangle, so the chain hangs from where the path touched the block.
                    Body blockBody = _actors.GetActorBodyWithBodyTag(sourceBlock.Name);
                    if (blockBody != null)
                    {
                        RevoluteJoint r = JointFactory.Instance.CreateRevoluteJoint(PhysicsSimulator, path.Bodies[0], blockBody, blockBody.Position + startLocal);
                        r.Breakpoint = breakpoint;
                    }
                }

                // Connect chain to destination block
                if (destinationBlock != null)
                {
                    Body blockBody = _actors.GetActorBodyWithBodyTag(destinationBlock.Name);
                    if (blockBody != null)
                    {
                        // The far end joins the last link in the chain to the destination block,
                        // mirroring the source end.
                        RevoluteJoint r = JointFactory.Instance.CreateRevoluteJoint(PhysicsSimulator, path.Bodies[path.Bodies.Count - 1], blockBody, blockBody.Position + endLocal);
                        r.Breakpoint = breakpoint;
                    }
                }
            }

            // Iterate through paths attached to weldable items
            foreach (PathItem pathItem in _weldListAsPathItem)
            {
                // Find world location for both path ends.
                Vector2 start = pathItem.Position;
                Vector2 startLocal = Vector2.Zero;
                Vector2 end = pathItem.WorldPoints[1];
                Vector2 endLocal = Vector2.Zero;

                // Iterate through items to check if :
                // a)the pathItem origin point intersects any blocks
                // b)the pathitem destination point intersects any blocks
                // c)And save those blocks as objects
                RectangleItem sourceBlock = _level.GetLayerByName("Main").GetRectItemByIntersectingPoint(start, ref startLocal);
                RectangleItem destinationBlock = _level.GetLayerByName("Main").GetRectItemByIntersectingPoint(end, ref endLocal);
                if (sourceBlock == null)
                {
                    sourceBlock = _level.GetLayerByName("Ground").GetRectItemByIntersectingPoint(start, ref startLocal);
                }
                if (destinationBlock == null)
                {
                    destinationBlock = _level.GetLayerByName("Ground").GetRectItemByIntersectingPoint(end, ref endLocal);
                }

                // Breakpoint
                float breakpoint = float.MaxValue;
                pathItem.GetCustomProperty("Breakpoint", ref breakpoint);

                // Create weld
                Vector2 spawnLocation = start + ((end - start) / 2);

                Body sourceBody = null;
                if (sourceBlock != null)
                {
                    sourceBody = _actors.GetActorBodyWithBodyTag(sourceBlock.Name);

                    Actor sourceActor = _actors.GetActorWithBodyTag(sourceBlock.Name);
                    if (sourceActor != null)
                    {
                        sourceActor.IsWelded = true;
                    }
                }

                Body destinationBody = null;
                if (destinationBlock != null)
                {
                    destinationBody = _actors.GetActorBodyWithBodyTag(destinationBlock.Name);

                    Actor destinationActor = _actors.GetActorWithBodyTag(destinationBlock.Name);
                    if (destinationActor != null)
                    {
                        destinationActor.IsWelded = true;
                    }
                }

                WeldJoint weldJoint = new WeldJoint(sourceBody, destinationBody, spawnLocation);
                weldJoint.Breakpoint = breakpoint;
                weldJoint.Broke += OnWeldJoint_Broke;
                PhysicsSimulator.Add(weldJoint);
            }
        }

        /// <summary>
        /// Builds static ground from the Ground layer. Rectangles become box ground and paths not
        /// named "Motor..." become polygon ground. "Motor..." paths are collected and turned into
        /// waypoint routes for the rectangle ground they touch once all ground exists.
        /// </summary>
        private void LoadContent_GroundBlocks()
        {
            // Used only during iteration list (possible flippers)
            List<PathItem> motorPathItems = new List<PathItem>();

            // Iterate through layer Items
            foreach (Item item in _level.GetLayerByName("Ground").Items)
            {
                Ground g = null;

                if (item is RectangleItem)
                {
                    // Get item
                    RectangleItem r = (RectangleItem)item;

                    float centreX = r.Position.X + 0.5f * r.Width;
                    float centreY = r.Position.Y + 0.5f * r.Height;

                    bool isFail = false;
                    // A "Fail" name prefix marks ground that counts as a failure surface.
                    if (r.Name.StartsWith("Fail") == true)
                    {
                        isFail = true;
                    }

                    // Rectangle ground defaults to hidden, while path ground below defaults to
                    // drawn.
                    bool isDrawn = false;
                    r.GetCustomProperty("IsDrawn", ref isDrawn);

                    bool isGeom = true;
                    r.GetCustomProperty("IsGeom", ref isGeom);

                    float friction = 0.6f;
                    r.GetCustomProperty("Friction", ref friction);

                    float restitution = 0.2f;
                    r.GetCustomProperty("Restitution", ref restitution);

                    bool noSound = false;
                    r.GetCustomProperty("NoSound", ref noSound);

                    Color borderColor = Dashboard.GameDefaultPrimitiveBorderColor;
                    r.GetCustomProperty("BorderColor", ref borderColor);

                    Color lowerColor;
                    // A fill left at the editor's default colour is swapped for the game's default
                    // primitive colour, so untouched items get the game palette.
                    if (r.FillColor == Dashboard.GleedDefaultPrimitiveColor)
                    {
                        lowerColor = Dashboard.GameDefaultPrimitiveColor;
                    }
                    else
                    {
                        lowerColor = r.FillColor;
                    }

                    // Manage custom property for gradiant countinuation between separate blocks
                    Color nextColor = lowerColor;
                    r.GetCustomProperty("GradiantLowerColor", ref nextColor);

                    // Create ground
                    g = new Ground(item.Name, centreX, centreY, r.Width, r.Height, isDrawn, isFail, isGeom, friction, restitution, lowerColor, nextColor, borderColor, this.PhysicsSimulator, this, this.ScreenManager, CollisionCategory.All, noSound);
                    g.Load(null, null);
                    _actors.Add(g);
                }
                if (item is PathItem && item.Name.StartsWith("Motor") == false)
                {
                    // Get item
                    PathItem p = (PathItem)item;

                    float originX = p.Position.X;
                    float originY = p.Position.Y;

                    // The polygon uses the path's local points, placed at the path's origin.
                    Vertices v = new Vertices(ref p.LocalPoints);

                    bool isFail = false;
                    if (p.Name.StartsWith("Fail") == true)
                    {
                        isFail = true;
                    }

                    bool isDrawn = true;
                    p.GetCustomProperty("IsDrawn", ref isDrawn);

                    bool isGeom = true;
                    p.GetCustomProperty("IsGeom", ref isGeom);

                    float friction = 0.6f;
                    p.GetCustomProperty("Friction", ref friction);

                    float restitution = 0.2f;
                    p.GetCustomProperty("Restitution", ref restitution);

                    bool noSound = false;
                    p.GetCustomProperty("NoSound", ref noSound);

                    Color borderColor = Dashboard.GameDefaultPrimitiveBorderColor;
                    p.GetCustomProperty("BorderColor", ref borderColor);

                    Color lowerColor;
                    if (p.LineColor == Dashboard.GleedDefaultPrimitiveColor)
                    {
                        lowerColor = Dashboard.GameDefaultPrimitiveColor;
                    }
                    else
                    {
                        lowerColor = p.LineColor;
                    }

                    // Manage custom property for gradiant countinuation between separate blocks
                    Color nextColor = lowerColor;
                    p.GetCustomProperty("GradiantLowerColor", ref nextColor);

                    // Create ground
                    g = new Ground(item.Name, originX, originY, isDrawn, v, isFail, isGeom, friction, restitution, lowerColor, nextColor, borderColor, this.PhysicsSimulator, this, this.ScreenManager, noSound);
                    g.Load(null, null);
                    _actors.Add(g);
                }
                if (item is PathItem && item.Name.StartsWith("Motor") == true)
                {
                    // Add to list
                    motorPathItems.Add((PathItem)item);

                    // See below where this list of Paths is iterated.
                }
            }

            // Paths for motors
            foreach (PathItem pathItem in motorPathItems)
            {
                // Find world location for both path ends.
                Vector2 start = pathItem.Position;
                Vector2 startLocal = Vector2.Zero;
                Vector2 end = pathItem.WorldPoints[pathItem.WorldPoints.Length - 1];
                Vector2 endLocal = Vector2.Zero;

                // Match location to possible ground
                RectangleItem sourceBlock = _level.GetLayerByName("Ground").GetRectItemByIntersectingPoint(start, ref startLocal);
                RectangleItem destinationBlock = _level.GetLayerByName("Ground").GetRectItemByIntersectingPoint(end, ref endLocal);

                // Create WaypointController for Ground Block
                // Get custom properties save placeholders
                float speed = 20;
                pathItem.GetCustomProperty("Speed", ref speed);

                float initialDelay = 0;
                pathItem.GetCustomProperty("InitialDelay", ref initialDelay);

                float endDelay = 0;
                pathItem.GetCustomProperty("EndDelay", ref endDelay);

                bool wrapAtEnd = true;
                pathItem.GetCustomProperty("WrapAtEnd", ref wrapAtEnd);

                Actor pathGround = null;
                bool isReverse = false;
                if (sourceBlock != null)
                {
                    pathGround = _actors.GetActorWithBodyTag(sourceBlock.Name);
                    isReverse = false;
                }
                else if (destinationBlock != null)
                {
                    pathGround = _actors.GetActorWithBodyTag(destinationBlock.Name);
                    isReverse = true;
                }
                else
                {
                    string message = "GLEED: Ground Motor Path with tag " + pathItem.Name + " is not attached to any Ground, it is not being created";
                    Logging.WriteLine(message);
                    continue;
                }

                // Prepare waypoints
                if (pathGround != null && pathGround is Ground)
                {
                    Ground ground = pathGround as Ground;

                    List<Vector2> waypoints = new List<Vector2>(4);
                    foreach (Vector2 point in pathItem.WorldPoints)
                    {
                        waypoints.Add(point);
                    }
                    if (isReverse == true)
                    {
                        waypoints.Reverse();
                    }

                    // End behaviour
                    WaypointEndBehaviour endBehaviour = WaypointEndBehaviour.Reverse;
                    if (wrapAtEnd == true)
                    {
                        endBehaviour = WaypointEndBehaviour.Wrap;
                    }

                    // Set WaypointController for Ground
                    ground.WaypointController = new WaypointController(ground.Position, initialDelay, waypoints, speed, endBehaviour, endDelay);
                }
            }
        }

        /// <summary>
        /// Turns every Main-layer rectangle except the two threshold regions into a Block, reading
        /// its shape, material, physics and personality from custom properties. Chain and weld
        /// paths are saved for later, and flippers are collected for input.
        /// </summary>
        private void LoadContent_MainBlocks()
        {
            // Iterate through layer Items
            foreach (Item item in _level.GetLayerByName("Main").Items)
            {
                if (item is RectangleItem)
                {
                    if (item.Name == "Threshold" || item.Name == "ThresholdFail")
                    {
                        // Ignore threshold, it was created earlier in routine.
                        continue;
                    }

                    // Get item
                    RectangleItem r = (RectangleItem)item;

                    float centreX = r.Position.X + 0.5f * r.Width;
                    float centreY = r.Position.Y + 0.5f * r.Height;

                    Material material = Material.Steel;
                    string materialString = null;
                    if (r.GetCustomProperty("Material", ref materialString) == true)
                    {
                        material = (Material)Enum.Parse(typeof(Material), materialString, true);
                    }

                    BlockStyle style = BlockStyle.Rectangle;
                    string styleString = null;
                    if (r.GetCustomProperty("BlockStyle", ref styleString) == true)
                    {
                        style = (BlockStyle)Enum.Parse(typeof(BlockStyle), styleString, true);
                    }

                    Color borderColor = Dashboard.GameDefaultPrimitiveBorderColor;
                    r.GetCustomProperty("BorderColor", ref borderColor);

                    // Mass, friction and restitution are read as vectors and only X is used. A
                    // missing property passes 0 to the Block.
                    Vector2 mass = Vector2.Zero;
                    r.GetCustomProperty("Mass", ref mass);
                    float massFloat = mass.X;
                    Vector2 friction = Vector2.Zero;
                    r.GetCustomProperty("Friction", ref friction);
                    float frictionFloat = friction.X;
                    Vector2 restitution = Vector2.Zero;
                    r.GetCustomProperty("Restitution", ref restitution);
                    float restitutionFloat = restitution.X;

                    Color fillColor;
                    if (r.FillColor == Dashboard.GleedDefaultPrimitiveColor)
                    {
                        fillColor = Dashboard.GameDefaultPrimitiveColor;
                    }
                    else
                    {
                        fillColor = r.FillColor;
                    }

                    bool isFailure = false;
                    // A "Fail" name prefix marks a failure block.
                    if (r.Name.StartsWith("Fail") == true)
                    {
                        isFailure = true;
                    }

                    // Threshold checks
                    // Performed first because isthresholdPostiveCheckExempt is overruled by isthresholdPostiveCheckRequired
                    bool isThresholdPostiveCheckExempt = false;
                    // Exempt blocks are not counted by the success threshold.
                    r.GetCustomProperty("IsIgnoredByThreshold", ref isThresholdPostiveCheckExempt);
                    bool noSound = false;
                    r.GetCustomProperty("NoSound", ref noSound);

                    // Culling
                    bool doesNotCull = false;
                    r.GetCustomProperty("DoesNotCull", ref doesNotCull);

                    // Sign block
                    BlockPersonality personality = BlockPersonality.Gerbil;
                    string letterString = String.Empty;
                    char letter = ' ';
                    if (r.GetCustomProperty("Letter", ref letterString) == true)
                    {
                        personality = BlockPersonality.Letter;
                        // Only the first character of the property is used as the block's letter.
                        letter = letterString[0];
                    }

                    // Plank block
                    bool isPlank = false;
                    r.GetCustomProperty("IsPlank", ref isPlank);
                    if (isPlank == true)
                    {
                        personality = BlockPersonality.Plank;
                    }

                    // Flipper block
                    bool isFlipper = false;
                    r.GetCustomProperty("IsFlipper", ref isFlipper);
                    if (isFlipper == true)
                    {
                        personality = BlockPersonality.Flipper;
                    }

                    // Iron Gerbil block
                    bool IsIronGerbil = false;
                    r.GetCustomProperty("IsIronGerbil", ref IsIronGerbil);
                    if (IsIronGerbil == true)
                    {
                        personality = BlockPersonality.IronGerbil;
                    }

                    // Failure gerbil (should be pyramid, cheap and easy if a designer simply marks the block as failure)
                    if (isFailure == true)
                    {
                        if (style == BlockStyle.Pyramid || style == BlockStyle.Prism)
                        {
                            personality = BlockPersonality.FailureGerbil;
                        }
                    }

                    // A failure gerbil might want to be a Plank
                    string blockPersonalityString = null;
                    if (r.GetCustomProperty("BlockPersonality", ref blockPersonalityString) == true)
                    {
                        personality = (BlockPersonality)Enum.Parse(typeof(BlockPersonality), blockPersonalityString, true);
                    }

                    // Get custom property settings for FlipperBlock
                    bool flipperHand_IsLeft = false;
                    string flipperHandString = null;
                    if (r.GetCustomProperty("FlipperHand", ref flipperHandString) == true)
                    {
                        // Any value other than "left", in any case, makes a right-hand flipper.
                        // Giving a hand at all also forces the Flipper personality.
                        if (flipperHandString.ToLower() == "left")
                        {
                            flipperHand_IsLeft = true;
                        }
                        else
                        {
                            flipperHand_IsLeft = false;
                        }
                        personality = BlockPersonality.Flipper;
                    }

                    // Ensure Planks and Flippers are irregardless of threshold check
                    if (personality == BlockPersonality.Plank || personality == BlockPersonality.Flipper)
                    {
                        isThresholdPostiveCheckExempt = true;
                    }

                    // No Marker
                    bool noMarker = false;
                    r.GetCustomProperty("NoMarker", ref noMarker);

                    // Create block
                    Block b = new Block(item.Name, centreX, centreY, r.Width, r.Height, style, material, massFloat, frictionFloat, restitutionFloat, fillColor, borderColor, isFailure, isThresholdPostiveCheckExempt, noSound, personality, letter, this.PhysicsSimulator, this, this.ScreenManager, CollisionCategory.All, noMarker);
                    b.Load(null, null);
                    // Blocks cull unless "DoesNotCull" is set. The body is linked back to its
                    // block and given a minimum velocity of 200.
                    b.IsCullable = !doesNotCull;
                    b.Body.ActorOwningThisBody = b;
                    b.Body.MinimumVelocity = 200;
                    _actors.Add(b);

                    // Pin 1
                    float breakpoint = 0.3f;
                    r.GetCustomProperty("Breakpoint", ref breakpoint);

                    Vector2 pin = Vector2.Zero;
                    if (r.GetCustomProperty("Pin", ref pin) == true)
                    {
                        var jointPosition = new Vector2(b.Position.X + pin.X, b.Position.Y + pin.Y);
                        FixedRevoluteJoint pinJoint = JointFactory.Instance.CreateFixedRevoluteJoint(PhysicsSimulator, b.Body, jointPosition);
                        pinJoint.Breakpoint = breakpoint;
                    }

                    // Pin 2
                    float breakpoint2 = 0.3f;
                    r.GetCustomProperty("Breakpoint_02", ref breakpoint2);

                    pin = Vector2.Zero;
                    if (r.GetCustomProperty("Pin_02", ref pin) == true)
                    {
                        var jointPosition = new Vector2(b.Position.X + pin.X, b.Position.Y + pin.Y);
                        FixedRevoluteJoint pinJoint = JointFactory.Instance.CreateFixedRevoluteJoint(PhysicsSimulator, b.Body, jointPosition);
                        pinJoint.Breakpoint = breakpoint2;
                    }

                    // Flippers take their push force from "FlipperForce", falling back to the
                    // Dashboard default, and their handedness from "FlipperHand". They play the
                    // "FlipperNoise" sound if given, else FlipperDefault.
                    if (personality == BlockPersonality.Flipper)
                    {
                        Vector2 force = Dashboard.FlipperForceDefault;
                        r.GetCustomProperty("FlipperForce", ref force);
                        b.FlipperForce = force;
                        b.FlipperHandednessIsLeft = flipperHand_IsLeft;
                        _flippers.Add(b);

                        b.SoundItemID = SoundItemID.Silence;
                        string flipperNoiseString = null;
                        if (r.GetCustomProperty("FlipperNoise", ref flipperNoiseString) == true)
                        {
                            b.SoundItemID = (SoundItemID)Enum.Parse(typeof(SoundItemID), flipperNoiseString, true);
                        }
                        else
                        {
                            b.SoundItemID = SoundItemID.FlipperDefault;
                        }
                    }
                }

                // Chains and welds are only recorded here, because their ends must be matched
                // against blocks that may come later in the layer.
                if (item is PathItem)
                {
                    PathItem pathItem = (PathItem)item;

                    // Save chains and welds to iterate after Block creation.
                    if (pathItem.Name.StartsWith("Chain_") == true)
                    {
                        _chainListAsPathItem.Add(pathItem);
                    }
                    if (pathItem.Name.StartsWith("Weld_") == true)
                    {
                        _weldListAsPathItem.Add(pathItem);
                    }
                }
            }

            if (_flippers.Count > 0)
            {
                _flippersActive = true;
            }
        }

        private void OnJointBroken(object sender, EventArgs e)
        {
            Logging.WriteLine("Event fired");
        }

        #endregion LoadContent

        #region UnloadContent

        /// <summary>
        /// Dispose runs first so the static event handlers are detached before the base screen
        /// unloads.
        /// </summary>
        public override void UnloadContent()
        {
            Dispose();
            base.UnloadContent();
        }

        #endregion UnloadContent

        #region Update

        /// <summary>
        /// Order per frame: rumble, then a paused check, timers and HUD sprites, weather, bombs,
        /// regeneration, scrolling layers and actors. After that come dancing, rope strain, finale,
        /// the no-weapons flag, water phases and the end-of-level payload. Then the base update,
        /// post-physics actor updates, culling, bullet-hole cleanup and removal of inactive actors.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Check for rumble requests
            if (_rumbleManager != null)
            {
                // Rumble is updated before the pause check, so a running rumble still counts down
                // while paused.
                _rumbleManager.Update(elapsedTime);
            }

            if (this.ScreenManager.IsGamePaused)
            {
                return;
            }

            // Pick a new background fade texture once shortly after start
            _fadeMascotImageTimer -= elapsedTime;
            if (_fadeMascotImageTimer < 0)
            {
                _screenManager.SetNewRandomBackgroundFadeTexture();
                _fadeMascotImageTimer = float.MaxValue;
            }

            // Rope audio timer
            _ropeAudioTimer -= elapsedTime;

            _playTimer.Update(elapsedTime);
            _spriteBomb.Update(elapsedTime);
            _spriteBombInfinite.Update(elapsedTime);
            _spriteRope.Update(elapsedTime);
            _spriteSlingshot.Update(elapsedTime);
            _spriteDisint.Update(elapsedTime);

            // The title's fade-out only starts once the play timer is showing, that is after the
            // first weapon use.
            if (_playTimer.IsVisible == true)
            {
                _crossfadeTimer -= elapsedTime;
            }

            // Append weather effect as level requests
            if (_levelHasWeather == true)
            {
                // Assuming NextFloat returns values from 0 to 1, about one frame in twenty spawns
                // weather. Snow starts above the view at (620, -60), ash and hell smoke start
                // below it at (620, 780), and other weather types spawn nothing.
                if (RandomHelper.NextFloat() > 0.95f)
                {
                    switch (_levelWeatherParticleEffectType.Value)
                    {
                        case ParticleEffectType.Snow_01:
                            _screenManager.EffectsManager.CreateParticleEffect(_levelWeatherParticleEffectType.Value, new Vector2(620, -60));
                            break;

                        case ParticleEffectType.Ash_01:
                            _screenManager.EffectsManager.CreateParticleEffect(_levelWeatherParticleEffectType.Value, new Vector2(620, 780));
                            break;

                        case ParticleEffectType.HellSmoke_03:
                            _screenManager.EffectsManager.CreateParticleEffect(_levelWeatherParticleEffectType.Value, new Vector2(620, 780));
                            break;
                    }
                }
            }

            _timerSinceLastWeapon += elapsedTime;
            // After more than 40 s without a weapon use, an idle sound plays and the timer
            // restarts.
            if (_timerSinceLastWeapon > 40)
            {
                _screenManager.AudioManager.PlaySound(SoundItemID.BlockIdle, 1f, 0, 0);
                _timerSinceLastWeapon = 0;
            }

            // Update warp effect for this frame
            _screenManager.WarpPostProcess.Update(gameTime, _camera.CameraMatrix);

            // Update bombs. Intentionally backwards iterative because some bomb updates will remove the bomb.
            for (int i = _bombs.Count - 1; i >= 0; i--)
            {
                _bombs[i].Update(elapsedTime);
            }

            if (_bombsRegenerate == true && _bombsEnabled == true)
            {
                this.UpdateBombRegen(elapsedTime);
            }

            // Update foreground layers
            if (_foregroundLayers != null)
            {
                foreach (Layer layer in _foregroundLayers)
                {
                    // Items in layers whose names end in "Scroll" or "scroll" drift left 2 units
                    // per second. Once an item passes X -1000 it jumps to 2000 and drifts in
                    // again.
                    if (layer.Name.EndsWith("Scroll") == true || layer.Name.EndsWith("scroll") == true)
                    {
                        foreach (Item item in layer.Items)
                        {
                            item.Position.X -= 2 * elapsedTime;
                            if (item.Position.X < -1000)
                            {
                                item.Position.X = 2000;
                            }
                        }
                    }
                }
            }

            // Update actors before camera updates
            foreach (Actor actor in _actors)
            {
                actor.Update(elapsedTime);
            }

            // Blocks dance after a wipeout
            if (_levelStatusWipeout == true && _levelHasNoDancing == false)
            {
                _timerBetweenBlocksDancing -= elapsedTime;
                if (_timerBetweenBlocksDancing < 0)
                {
                    foreach (Actor actor in _actors)
                    {
                        UpdatePayloadBlocksDancing(actor, elapsedTime);
                    }
                    _timerBetweenBlocksDancing = 1.7f;
                }
            }

            // Rope stretch and snap
            if (_mousePickSpring != null)
            {
                // Rope strain as a percentage of the breakpoint. With a breakpoint of 185, an
                // error of 150 gives 81%, which plays the stretch sound when its cooldown allows.
                // Errors above 85% (about 158) also rumble, and anything over 185 snaps the rope.
                int springError = (int)(_mousePickSpring.SpringError / _mousePickSpring.Breakpoint * 100);
                if (springError >= 80 && _ropeAudioTimer < 0)
                {
                    _screenManager.AudioManager.PlaySound(SoundItemID.RopeStretch, 1f, 0, 0);
                    _ropeAudioTimer = 0.5f;
                    if (springError > 85 && _rumbleManager != null)
                    {
                        _rumbleManager.SetRumble(0.6f, 0.1f);
                    }
                }

                if (_mousePickSpring.SpringError > _mousePickSpring.Breakpoint)
                {
                    _screenManager.AudioManager.PlaySound(SoundItemID.RopeSnap, 1f, 0, 0);
                    Vector2 pointA = _mousePickSpring.Body.GetWorldPosition(_mousePickSpring.BodyAttachPoint);
                    Vector2 pointB = _mousePickSpring.WorldAttachPoint;
                    // Seven particles spread evenly along the rope, at fractions 0, 1/6 … 1
                    // between the body end and the cursor end.
                    for (int i = 0; i < 7; i++)
                    {
                        Vector2 snapPosition = Vector2.Lerp(pointA, pointB, i / 6f);
                        _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.RopeSnap_01, snapPosition);
                    }
                    // DestroyRope also uses up one rope, so a snapped rope costs the same as a
                    // released one.
                    DestroyRope();
                }
            }

            // Finale
            if (_levelIsFinale == true)
            {
                UpdatePayloadFinale(elapsedTime);
            }

            // If no weapons left, we need when level is paused to tell player no weapons availale
            this._noWeaponsLeft = false;
            // Burning bombs count as weapons still in play, so the flag stays false until the last
            // bomb has gone off.
            if (_bombsRegenerate == false
                && _ropesLeft == 0
                && _bombsLeft == 0
                && _bombsBurning == 0
                && _disintsLeft == 0
                && _slingshotsLeft == 0
                && _gatlingsLeft == 0)
            {
                _noWeaponsLeft = true;
            }

            // Water
            _waterDelta += elapsedTime * 6f;
            _waterTheta += elapsedTime * 7.5f;
            float twoPi = (float)(2 * Math.PI);
            // Wrapping keeps the phase inside one turn without changing the sine-based wave.
            if (_waterDelta > twoPi)
            {
                _waterDelta -= twoPi;
            }
            if (_waterTheta > twoPi)
            {
                _waterTheta -= twoPi;
            }

            // Level passed or failed
            if (this._levelStatus == LevelStatus.Passed || _levelStatus == LevelStatus.Failed)
            {
                // Keeps being called while the status is Passed or Failed, but does its work only
                // once.
                UpdatePayloadPassedOrFailed(elapsedTime);
            }

            // Continue on with usual game updates
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Physics only objects, pre-cull
            foreach (Actor actor in _actors)
            {
                // Runs after the base update, which covers anything that has to react to the new
                // physics state.
                actor.UpdateAfterPhysics(elapsedTime);
            }

            // Post-physics cull (catches any actor removed by above updates)
            _actors.Cull();

            // Remove all bullets when actor is removed (otherwise bullets will remain onscreen, on thin air)
            if (_bulletHoleManager != null)
            {
                foreach (Actor actor in _actors)
                {
                    if (actor.IsActive == false)
                    {
                        _bulletHoleManager.RemoveBulletsForActor(actor);
                    }
                }
            }

            // Then remove all inactive again (any actors set inactive by above updates)
            _actors.RemoveInactive();
        }

        /// <summary>
        /// Refills regenerating bombs one at a time. With a cap of 3 and 1 left, nothing is added
        /// for the first 5.5 s; after that one bomb arrives every 0.5 s until there are 3, when the
        /// intro delay and counter reset for the next time bombs are used.
        /// </summary>
        private void UpdateBombRegen(float elapsedTime)
        {
            if (_bombsLeft < _bombsMaximum)
            {
                _bombRegenTimer -= elapsedTime;
                _bombRegenIntroTimer -= elapsedTime;
                if (_bombRegenIntroTimer < 0 && _bombRegenTimer < 0)
                {
                    _bombRegenTimer = 0.5f;

                    if (_bombsLeft < _bombsMaximum)
                    {
                        _bombRegenCount += 1;
                        _bombsLeft += 1;
                        _screenManager.AudioManager.PlaySound(SoundItemID.BombRegen, 1f, 0, 0);
                    }
                }
            }

            // Reset intro slight delay if game reaches maximum bombs
            if (_bombsLeft == _bombsMaximum || _bombRegenCount == _bombsMaximum)
            {
                _bombRegenIntroTimer = 5.5f;
                _bombRegenCount = 0;
            }
        }

        private bool _runOnceWipeout;
        /// <summary>
        /// Delay before the first post-wipeout dance; later dances are 1.7 s apart.
        /// </summary>
        private float _timerBetweenBlocksDancing = 0.8f;
        private float _timerBetweenHurryMessages = 35;
        private float _timerBetweenHurryMoreMessages = 35 * 2;
        private bool _runOnceFailure;
        private bool _runOnceFinale;
        private bool _runOnceHurry;
        private bool _runOnceHurryMore;
        private bool _runOncePassedOrFailed;
        /// <summary>
        /// Seconds into a finale before the machine-gun notice appears. _finalePopupFinalTimer is
        /// the delay before the "never ends" notice.
        /// </summary>
        private float _finalePopupTimer = 7;
        private float _finalePopupFinalTimer = (35 * 1);
        private List<string> LetterBlockMessage_Failure;
        private List<string> LetterBlockMessage_Wipeout;
        private List<string> LetterBlockMessage_Hurry;
        private List<string> LetterBlockMessage_HurryMore;
        /// <summary>
        /// Seconds since the last weapon use. UpdateWeaponUsageTime zeroes it and the idle-sound
        /// check reads it.
        /// </summary>
        private float _timerSinceLastWeapon;

        /// <summary>
        /// Runs its body once per screen. It saves a pass, loads the next level straight away after
        /// the last playable one, and otherwise shows an end screen whose buttons replay or move
        /// on. A failure-block failure is held back by _levelStatusFailureBlockDelay first.
        /// </summary>
        private void UpdatePayloadPassedOrFailed(float elapsedTime)
        {
            if (_runOncePassedOrFailed == true)
            {
                return;
            }

            this._levelStatusFailureBlockDelay -= elapsedTime;
            // Only failures from hitting a failure block wait for the delay to run out; timeouts
            // and threshold failures go straight on.
            if (_levelStatusFailureReason == LevelStatusFailureReason.HitAFailureBlock && this._levelStatusFailureBlockDelay > 0)
            {
                return;
            }

            _runOncePassedOrFailed = true;

            LevelCompletionStatus hasBeaten = LevelCompletionStatus.NotCompleted;

            // Save best level status and time, return what the personal best is
            if (_levelStatus == LevelStatus.Passed)
            {
                // Records a completed result with the displayed play time. The returned status is
                // passed to the end screen to compare against the player's best.
                hasBeaten = this.ScreenManager.LevelRepository.SaveLevelStatusAndTime(_currentLevelNumber, LevelCompletionStatus.Completed, _playTimer.PlayTimeDisplayStringAsFloat, ControllingPlayer.Value);
            }

            // Last playable level passed: unlock the next one and go straight on
            if (_levelStatus == LevelStatus.Passed && this._nextLevelNumber == this.ScreenManager.LevelRepository.LevelCount)
            {
                this.ScreenManager.LevelRepository.SaveLevelStatusAndTime(_currentLevelNumber, LevelCompletionStatus.Completed_Gold, _playTimer.PlayTimeDisplayStringAsFloat, ControllingPlayer.Value);
                this.ScreenManager.LevelRepository.SaveLevelStatusAndTime(_nextLevelNumber, LevelCompletionStatus.Unlocked, _playTimer.PlayTimeDisplayStringAsFloat, ControllingPlayer.Value);

                ExitScreen();
                LoadingScreen.Load(this.ScreenManager, false, ControllingPlayer.Value, new GameplayScreen(_nextLevelNumber));
                return;
            }

            // Check if skipping to the next level is allowed
            _allowSkipOptionOnLevelMessageEndScreen = true;
            if (this._nextLevelNumber >= this.ScreenManager.LevelRepository.LevelCount
                && _screenManager.LevelRepository.GetLevelStatus(_nextLevelNumber) == LevelCompletionStatus.Locked)
            {
                _allowSkipOptionOnLevelMessageEndScreen = false;
            }

            // Gather level medal target times
            float goldTargetTime = 0;
            float silverTargetTime = 0;
            this.ScreenManager.LevelRepository.GetLevelMedalTargetTimeValues(_currentLevelNumber, ref goldTargetTime, ref silverTargetTime);

            // Show upcoming or retry level end message
            MessageLevelEndScreen successScreen;
            MessageLevelEndScreen failureScreen;
            switch (_levelStatus)
            {
                // On a pass, Accepted moves on and Cancelled replays.
                case LevelStatus.Passed:
                    successScreen = new MessageLevelEndScreen(_playTimer.PlayTimeDisplayStringAsFloat, hasBeaten, goldTargetTime, silverTargetTime, _allowSkipOptionOnLevelMessageEndScreen);
                    successScreen.Accepted += OnMessageLevelEnd_SkipToNextLevel;
                    successScreen.Cancelled += OnMessageLevelEnd_ReplayThisLevel;
                    this.ScreenManager.AddScreen(successScreen, ControllingPlayer.Value);
                    break;

                // On a failure, the roles swap: Accepted replays and Cancelled tries to skip
                // ahead. The time is shown as 0.
                case LevelStatus.Failed:
                    failureScreen = new MessageLevelEndScreen(0, hasBeaten, goldTargetTime, silverTargetTime, _allowSkipOptionOnLevelMessageEndScreen);
                    failureScreen.Accepted += OnMessageLevel_ReplayThisLevel;
                    failureScreen.Cancelled += OnMessageLevelFailed_SkipToNextLevel;
                    this.ScreenManager.AddScreen(failureScreen, ControllingPlayer.Value);
                    break;
            }
        }

        private void OnMessageLevelEnd_SkipToNextLevel(object sender, PlayerIndexEventArgs e)
        {
            this.MessageLevelAny_SkipToNextLevel();
        }

        private void OnMessageLevelEnd_ReplayThisLevel(object sender, PlayerIndexEventArgs e)
        {
            ExitScreen();
            LoadingScreen.Load(this.ScreenManager, false, ControllingPlayer.Value, new GameplayScreen(_currentLevelNumber));
        }

        private void OnMessageLevel_ReplayThisLevel(object sender, PlayerIndexEventArgs e)
        {
            ExitScreen();
            LoadingScreen.Load(this.ScreenManager, false, ControllingPlayer.Value, new GameplayScreen(_currentLevelNumber));
        }

        private void OnMessageLevelFailed_SkipToNextLevel(object sender, PlayerIndexEventArgs e)
        {
            this.MessageLevelAny_SkipToNextLevel();
        }

        /// <summary>
        /// Replays the current level when skipping is disallowed. Otherwise it loads the next level
        /// if it is not locked, or shows how many more medals are needed to open it.
        /// </summary>
        private void MessageLevelAny_SkipToNextLevel()
        {
            if (_allowSkipOptionOnLevelMessageEndScreen == false)
            {
                ExitScreen();
                LoadingScreen.Load(this.ScreenManager, false, ControllingPlayer.Value, new GameplayScreen(_currentLevelNumber));
            }
            else
            {
                // Get next level status
                LevelCompletionStatus nextStatus = _screenManager.LevelRepository.GetLevelStatus(_nextLevelNumber);
                if (nextStatus != LevelCompletionStatus.Locked)
                {
                    ExitScreen();
                    LoadingScreen.Load(this.ScreenManager, false, ControllingPlayer.Value, new GameplayScreen(_nextLevelNumber));
                }
                else
                {
                    int missingMedalsCount = _screenManager.LevelRepository.GetLevelMedalsNeededRelative(_nextLevelNumber);

                    // Notify player that level needs more medals to unlock
                    string message = "More Medals Needed!\nYou need " + missingMedalsCount + " more medals\nto open the next site.";

                    MessageBoxScreen cancelScreen;
                    // A current level still only Unlocked was not completed, so the box offers
                    // retry on B. Otherwise both buttons lead back to site selection.
                    LevelCompletionStatus playedStatus = _screenManager.LevelRepository.GetLevelStatus(_currentLevelNumber);
                    if (playedStatus == LevelCompletionStatus.Unlocked)
                    {
                        // Player played level but that did not gain enough medals to unlock next level
                        cancelScreen = new MessageBoxScreen(message, "[A] Site Selection  [B] Retry");
                        cancelScreen.Accepted += OnMessageNextLevelNotOpenedScreenAccepted;
                        cancelScreen.Cancelled += OnMessageLevel_ReplayThisLevel;
                    }
                    else
                    {
                        // Player won this level and can return again for an upgraded medal and to unlock the next level
                        cancelScreen = new MessageBoxScreen(message, "[A] Site Selection");
                        cancelScreen.Accepted += OnMessageNextLevelNotOpenedScreenAccepted;
                        cancelScreen.Cancelled += OnMessageNextLevelNotOpenedScreenAccepted;
                    }
                    this.ScreenManager.AddScreen(cancelScreen, ControllingPlayer.Value);
                }
            }
        }

        /// <summary>
        /// Rebuilds the menu stack with background, main menu and levels menu, with no controlling
        /// player.
        /// </summary>
        private void OnMessageNextLevelNotOpenedScreenAccepted(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(this.ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen(), new LevelsMenuScreen());
        }

        /// <summary>
        /// Pushes gerbil-personality blocks up with a force of 4000, applied at a random vertical
        /// offset between -10 and 10 from the centre, so each block also tips a little. Other
        /// actors are left alone.
        /// </summary>
        private void UpdatePayloadBlocksDancing(Actor actor, float elapsedTime)
        {
            if (actor is Block)
            {
                Block block = actor as Block;
                if (block.BlockPersonality == BlockPersonality.Gerbil)
                {
                    Vector2 force = new Vector2(0f, -4000f);
                    block.Body.ApplyForceAtLocalPoint(force, new Vector2(0f, RandomHelper.NextInt(-10, 10)));
                }
            }
        }

        private void UpdatePayloadHurry(float elapsedTime)
        {
            _timerBetweenHurryMessages -= elapsedTime;
            if (_runOnceHurry == false && _timerBetweenHurryMessages < 0)
            {
                this.CreateLetterBlocks(ExtensionMethods.GetRandomEntry<string>(LetterBlockMessage_Hurry), _screenManager.CurveWobble);
                _screenManager.AudioManager.PlaySound(SoundItemID.Hurry, 1f, 0, 0);
                _runOnceHurry = true;
                _timerBetweenHurryMessages = 35;
            }
        }

        private void UpdatePayloadHurryMore(float elapsedTime)
        {
            _timerBetweenHurryMoreMessages -= elapsedTime;
            if (_runOnceHurryMore == false && _timerBetweenHurryMoreMessages < 0)
            {
                this.CreateLetterBlocks(ExtensionMethods.GetRandomEntry<string>(LetterBlockMessage_HurryMore), _screenManager.CurveWobble);
                _screenManager.AudioManager.PlaySound(SoundItemID.HurryMore, 1f, 0, 0);
                _runOnceHurryMore = true;
                _timerBetweenHurryMoreMessages = (35 + 35);
            }
        }

        /// <summary>
        /// Spells "Victory!" once with the downward curve. It then shows the machine-gun notice
        /// after 7 s and the "never ends" notice after 35 s, parking each timer at float.MaxValue
        /// so each box appears once.
        /// </summary>
        private void UpdatePayloadFinale(float elapsedTime)
        {
            if (_runOnceFinale == false)
            {
                this.CreateLetterBlocks("Victory!", _screenManager.CurveDown);
                _screenManager.AudioManager.PlaySound(SoundItemID.Wipeout, 1f, 0, 0);
                _runOnceFinale = true;
            }

            _finalePopupTimer -= elapsedTime;
            _finalePopupFinalTimer -= elapsedTime;
            if (_finalePopupTimer < 0)
            {
                string message = "Machine gun unlocked!\nUse menu 'Help & Options' ->\n'Change Settings' to use it\non any level you want!\n\n[B] OK";
                var exitMessageBox = new MessageBoxScreen(message, true);
                _screenManager.AddScreen(exitMessageBox, ControllingPlayer.Value);
                _finalePopupTimer = float.MaxValue;
            }
            if (_finalePopupFinalTimer < 0)
            {
                string message = "This Finale level never ends.\nPress 'Pause' to quit back to\nsite selection.\n\n[B] OK";
                var exitMessageBox = new MessageBoxScreen(message, true);
                _screenManager.AddScreen(exitMessageBox, ControllingPlayer.Value);
                _finalePopupFinalTimer = float.MaxValue;
            }
        }

        private void UpdatePayloadFailure()
        {
            if (_runOnceFailure == false)
            {
                this.CreateLetterBlocks(ExtensionMethods.GetRandomEntry<string>(LetterBlockMessage_Failure), _screenManager.CurveDown);
                _screenManager.AudioManager.PlaySound(SoundItemID.Failure, 1f, 0, 0);
                _runOnceFailure = true;
            }
        }

        private List<ParticleEffectType> _fireworkEffects = new List<ParticleEffectType>(4);

        private void UpdatePayloadWipeout()
        {
            if (_runOnceWipeout == false)
            {
                _fireworkEffects.Clear();
                _fireworkEffects.Add(ParticleEffectType.Firework_01);
                _fireworkEffects.Add(ParticleEffectType.Firework_02);

                this.CreateLetterBlocks(ExtensionMethods.GetRandomEntry<string>(LetterBlockMessage_Wipeout), _screenManager.CurveUp);
                _screenManager.AudioManager.PlaySound(SoundItemID.Wipeout, 1f, 0, 0);
                _runOnceWipeout = true;
            }

            // Firework
            if (RandomHelper.NextFloat(0, 1) > 0.99)
            {
                Vector2 position = new Vector2(RandomHelper.NextInt(100, 900), RandomHelper.NextInt(100, 400));
                _screenManager.EffectsManager.CreateParticleEffect(ExtensionMethods.GetRandomEntry<ParticleEffectType>(_fireworkEffects), position);

                float pan = position.X / (Game1.ScreenX / 2) - 1f;
                pan = MathHelper.Clamp(pan, -1f, 1f);
                _screenManager.AudioManager.PlaySound(SoundItemID.Explosion, 1, 0, pan);
            }
        }

        #endregion Update

        #region Draw

        /// <summary>
        /// Draw order: sky clear and gradient, background layers with parallax, then one
        /// camera-space batch for actors, chains, the "Draw_Foreground" layer, bullet holes,
        /// messages, bombs, rope and slingshot. After that come the bomb bloom, warp, effects,
        /// water, the "Draw_Foreground_" layers, the screen-space HUD and the transition fade.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            GraphicsDevice gd = this.ScreenManager.GraphicsDevice;
            SpriteBatch sb = this.ScreenManager.SpriteBatch;

            // Clearing with the upper colour makes it the sky's top. The gradient texture, tinted
            // with the lower colour, blends towards that colour down the sky rectangle.
            Game1.GraphicsDevice.Clear(_skyUpperColor);

            // Background gradient
            if (_gradientSkyTexture != null)
            {
                this.ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
                this.ScreenManager.SpriteBatch.Draw(_gradientSkyTexture, Dashboard.SkyRectangle, _skyLowerColor);
                this.ScreenManager.SpriteBatch.End();
            }

            // Background (Checking PhysicsSimulator EnableDiagnostics to update visible)
            if (PhysicsSimulator.EnableDiagnostics == false && _level != null)
            {
                foreach (Layer layer in _level.Layers)
                {
                    if (layer.Name != "Draw_Foreground")
                    {
                        // Update camera position to support individual parallax layer
                        Vector2 cameraPosition = _camera.Position;
                        // Parallax scales the camera position by the layer's ScrollSpeed for this
                        // layer alone. The saved position is restored after drawing so other
                        // layers and the actors use the real camera.
                        _camera.Position = _camera.Position * layer.ScrollSpeed;

                        // Extra parallax layer support for backgrounds named "scroll"
                        if (layer.Name.EndsWith("Scroll") == true || layer.Name.EndsWith("scroll") == true)
                        {
                            // The shared _motion value grows by elapsed/35 each time a scroll
                            // layer is drawn and wraps from 14 to -14. It scales the camera X for
                            // that layer, so at 0.5 the layer is drawn as if the camera were 1.5
                            // times further along.
                            _motion += elapsedTime / 35f;
                            if (_motion > 14)
                            {
                                _motion = -14;
                            }
                            _camera.Position = _camera.Position * new Vector2(1 + _motion, 1);
                        }

                        this.ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, _camera.CameraMatrix);
                        layer.draw(this.ScreenManager.SpriteBatch);
                        this.ScreenManager.SpriteBatch.End();

                        // Restore camera position
                        _camera.Position = cameraPosition;
                    }
                }
            }

            // Sprite Batch
            sb.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, _camera.CameraMatrix);

            // Draw primitive actors
            foreach (var actor in _actors)
            {
                // Actors draw in list order, which is also their creation order, with the screen's
                // transition alpha.
                actor.Draw(elapsedTime, sb, null, this.TransitionAlpha);
            }

            // Draw chain textures
            foreach (Path myPath in _chainListAsPath)
            {
                int count = myPath.Bodies.Count;
                int i = -1;

                foreach (Body body in myPath.Bodies)
                {
                    i++;

                    Vector2 position;
                    float rotation;
                    if (i < count - 1)
                    {
                        Body bodyNext = myPath.Bodies[i + 1];

                        // Interpolate body positoin for smooth links between chain images
                        position = new Vector2(body.Position.X + ((bodyNext.Position.X - body.Position.X) / 2), body.Position.Y + ((bodyNext.Position.Y - body.Position.Y) / 2));
                        rotation = (body.Rotation + bodyNext.Rotation) / 2;
                    }
                    else if (i == 0)
                    {
                        position = body.Position;
                        rotation = body.Rotation;
                    }
                    else
                    {
                        position = body.Position;
                        rotation = body.Rotation;
                    }
                    sb.Draw(_chainTextureLink, position, null, Color.White, rotation, _chainTextureLinkOrigin, 1f, SpriteEffects.None, 0);
                    sb.Draw(_chainTextureFront, body.Position, null, Color.White, body.Rotation, _chainTextureFrontOrigin, 1f, SpriteEffects.None, 0);
                }
            }

            // Draw Level Foreground (drawable text messages) (from Gleed level file)
            // Checking PhysicsSimulator EnableDiagnostics to update visible
            if (PhysicsSimulator.EnableDiagnostics == false)
            {
                // Drawn inside the camera batch, so this layer moves with the world and sits above
                // actors and chains.
                _foregroundLayer.draw(this.ScreenManager.SpriteBatch);
            }

            // draw bullet holes
            if (_bulletHoleManager != null)
            {
                _bulletHoleManager.Draw(elapsedTime, this.ScreenManager.SpriteBatch, this.TransitionAlpha);
            }

            // Gerbil speech messages on top of textures
            DrawMessages();

            // Bombs
            for (int i = _bombs.Count - 1; i >= 0; i--)
            {
                _bombs[i].Draw(elapsedTime, sb, this.ScreenManager.SpriteFonts.DetailsFont, this.TransitionAlpha);
            }

            // Weapons: Rope
            if (_mousePickSpring != null)
            {
                Vector2 pointA = _mousePickSpring.Body.GetWorldPosition(_mousePickSpring.BodyAttachPoint);
                Vector2 pointB = _mousePickSpring.WorldAttachPoint;
                _ropeCircleBrush.Draw(sb, pointA);
                _ropeCircleBrush.Draw(sb, pointB);
                _ropeLineBrush.Draw(sb, pointA, pointB);

                // Weapons: Rope - Percent of breakage indicator
                int springError = (int)(_mousePickSpring.SpringError / _mousePickSpring.Breakpoint * 100);
                string springErrorString = springError + "%";

                Color countDownColor;
                if (springError < 60)
                {
                    countDownColor = Color.Wheat;
                }
                else if (springError < 80)
                {
                    countDownColor = Color.Orange;
                }
                else
                {
                    countDownColor = Color.Red;
                }
                sb.DrawString(this.ScreenManager.SpriteFonts.MenuSpriteFont, springErrorString, _mousePickSpring.Body.GetWorldPosition(_mousePickSpring.BodyAttachPoint), countDownColor, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
            }

            // Weapons: Slingshot
            if (_slingshot != null)
            {
                // The slingshot draws from the held actor's current position.
                _slingshot.Draw(sb, elapsedTime, _slingshotActor.Position);
            }

            sb.End();

            // Bombs Bright!
            if (_bombFlashTimer > 0)
            {
                _bombFlashTimer -= elapsedTime;
                float brightness = MathHelper.Lerp(0.98f, 1.22f, _bombFlashTimer / 0.55f);
                _bloomComponent.DrawBright(gameTime, brightness);
            }
            else
            {
                _bombFlashTimer = 0;
            }

            // Warp screen effect
            if (_screenManager.WarpPostProcess.IsActive)
            {
                // Resolve the back buffer into warp render target
                this.ScreenManager.GraphicsDevice.ResolveBackBuffer(_screenManager.FullScreenResolveTexture);

                // Set warp source to the resolved texture
                _screenManager.WarpPostProcess.TextureToWarp = _screenManager.FullScreenResolveTexture;

                // Warp draws to back buffer
                _screenManager.WarpPostProcess.Draw(gameTime);
            }

            _screenManager.EffectsManager.Draw(gameTime);

            // Draw water last
            if (_waterLevel > 0 && _waterIsActive && _debugViewEnabled == false)
            {
                // World vectors must be transformed to screen vectors for the water rectangle
                Vector2 waterWorld = new Vector2(0, _waterLevel);
                Vector2 waterTransform = Vector2.Transform(waterWorld, _camera.CameraMatrix);

                // Resolve back buffer into temporary RenderTarget2D
                gd.ResolveBackBuffer(this.ScreenManager.FullScreenResolveTexture);

                // Set water rendertarget as such and draw scene onto it. This gives us the camera position and zoom in screen coordinates for water
                gd.SetRenderTarget(0, this.ScreenManager.OffscreenRenderTarget);

                // Clear backbuffer
                gd.Clear(Color.White);

                // Draw scene onto rendertarget
                sb.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
                // Fraction of the screen height where the water line sits; a line at screen Y 540
                // on a 720-high screen gives 0.75.
                float horizon = waterTransform.Y / Game1.ScreenY;
                _waterEffect.Parameters["delta"].SetValue(_waterDelta);
                _waterEffect.Parameters["theta"].SetValue(_waterTheta);
                _waterEffect.Parameters["horizon"].SetValue(horizon);
                _waterEffect.Begin();
                _waterEffect.CurrentTechnique.Passes[0].Begin();
                // The resolved scene is drawn through the water shader into the offscreen target,
                // tinted by the water colour.
                sb.Draw(this.ScreenManager.FullScreenResolveTexture, this.ScreenManager.OffscreenRenderTargetRectangle, _waterColor);
                sb.End();
                _waterEffect.CurrentTechnique.Passes[0].End();
                _waterEffect.End();
                gd.SetRenderTarget(0, null);

                // Draw ResolveBackBufferTexture back to backbuffer to prepare to draw water later
                sb.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
                sb.Draw(this.ScreenManager.FullScreenResolveTexture, Vector2.Zero, Color.White);
                sb.End();

                // Draw water mask rectangle
                Rectangle waterRectangle = new Rectangle(0, (int)waterTransform.Y, Game1.ScreenX, Game1.ScreenY);
                sb.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                sb.Draw(this.ScreenManager.OffscreenRenderTarget.GetTexture(), waterRectangle, Color.White);
                sb.End();
            }
            else if (_waterLevel > 0)
            {
                // Simplified water effect: plain semi-transparent rectangle!
                Vector2 waterWorld = new Vector2(0, _waterLevel);
                Vector2 waterTransform = Vector2.Transform(waterWorld, _camera.CameraMatrix);
                Rectangle waterRectangle = new Rectangle(0, (int)waterTransform.Y, Game1.ScreenX, Game1.ScreenY);

                sb.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                Color waterColor = _waterColor;
                waterColor.A = 128;
                sb.Draw(this.ScreenManager.blankTexture, waterRectangle, waterColor);
                sb.End();
            }

            // Draw Level Foreground over water, but ignore if bodies being debug shown
            // Checking PhysicsSimulator EnableDiagnostics to update visible
            if (PhysicsSimulator.EnableDiagnostics == false)
            {
                if (_foregroundLayers != null)
                {
                    foreach (Layer layer in _foregroundLayers)
                    {
                        // Update camera position to support individual parallax layer
                        Vector2 cameraPosition = _camera.Position;
                        _camera.Position = _camera.Position * layer.ScrollSpeed;

                        this.ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, _camera.CameraMatrix);
                        layer.draw(this.ScreenManager.SpriteBatch);
                        this.ScreenManager.SpriteBatch.End();

                        // Restore camera position
                        _camera.Position = cameraPosition;
                    }
                }
            }

            // HUD
            sb.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
            DrawHUD(elapsedTime, sb);
            sb.End();

            base.Draw(gameTime);

            // Fade while transitioning
            if (TransitionPosition > 0)
            {
                // While the screen transitions, the back buffer is faded towards the interstitial
                // by the inverse of the transition alpha.
                _screenManager.FadeBackBufferToInterstitial(255 - TransitionAlpha);
            }
        }

        private void DrawCameraDebugOverlay()
        {
            ScreenManager.SpriteBatch.DrawString(ScreenManager.SpriteFonts.MenuSpriteFont, "CurSize:" + _camera.CurSize + "\nPosition:" + _camera.Position + "\nZoom" + _camera.Position, new Vector2(400, 180), Color.Wheat);
        }

        /// <summary>
        /// Draws tutorial text for each queued message at fixed world coordinates, only while the
        /// level is still Playing. Button glyphs are placed over the blank gap left in the text,
        /// such as the spaces in "Use    to place Bombs".
        /// </summary>
        private void DrawMessages()
        {
            float scale = 0.80f;
            float scaleLetterBlock = 0.65f;

            SpriteBatch sb = this.ScreenManager.SpriteBatch;
            SpriteFont sf = this.ScreenManager.SpriteFonts.MenuSpriteFont;
            SpriteFonts sfs = this.ScreenManager.SpriteFonts;

            if (_levelStatus != LevelStatus.Playing)
            {
                return;
            }

            foreach (LevelMessage message in _levelMessages)
            {
                // Demo level
                switch (message.MessageID)
                {
                    case MessageID.Lesson1:
                        DrawMessageString("Use    to place Bombs", 350, 160, scale);
                        DrawMessageButton(Buttons.A, 422, 138, 0.50f);

                        DrawMessageString("Click    over a block, then drag to use Ropes", 160, 210, scale);
                        DrawMessageButton(Buttons.B, 246, 188, 0.50f);

                        DrawMessageString("Try to get all Gerbils below the yellow line", 180, 260, scale);
                        break;

                    case MessageID.Lesson2:
                        DrawMessageString("Use    to 'harmlessly'", -90, 260, scale);
                        DrawMessageButton(Buttons.Y, -18, 238, 0.50f);
                        DrawMessageString("disintegrate Gerbils", -85, 310, scale);

                        DrawMessageString("Click    over a block", 760, 260, scale);
                        DrawMessageButton(Buttons.X, 846, 238, 0.50f);

                        DrawMessageString("then left thumbstick", 750, 310, scale);
                        DrawMessageString("to aim Slingshot", 780, 360, scale);
                        break;

                    case MessageID.Lesson4:
                        DrawMessageString("At some Sites", -75, 140, scale);
                        DrawMessageString("your Bombs", -60, 180, scale);
                        DrawMessageString("regenerate", -60, 220, scale);
                        break;

                    case MessageID.Lesson5:
                        DrawMessageString("Complete all 40 Sites", -90, 410, scale);
                        DrawMessageString("to unlock Machine Gun", -90, 450, scale);
                        break;

                    case MessageID.Lesson6:
                        DrawMessageString("  DANGER!", 587, 115, scale);
                        DrawMessageString("Do not hit", 597, 155, scale);
                        DrawMessageString("Red Gerbils", 587, 195, scale);
                        break;

                    case MessageID.Lesson7:
                        DrawMessageString(" Left and Right", 40, 190, scale);
                        DrawMessageString("Shoulder Buttons", 30, 230, scale);
                        DrawMessageString("  can activate", 40, 270, scale);
                        DrawMessageString("    devices", 45, 310, scale);
                        break;

                    case MessageID.Lesson8:
                        DrawMessageString("Planks of the", 42, 250, scale);
                        DrawMessageString("same color are", 30, 290, scale);
                        DrawMessageString("attached", 70, 330, scale);
                        break;

                    case MessageID.IntroductionDisint:
                        sb.DrawString(sf, "New demolition tool!  Click ", new Vector2(275, 120), Color.Wheat, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                        sb.DrawString(sf, "to disintegrate gerbils", new Vector2(325, 165), Color.Wheat, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                        sb.DrawString(sfs.ButtonsSpriteFont, sfs.GetStringForButton(Buttons.Y), new Vector2(280, 143), Color.White, 0, Vector2.Zero, 0.50f, SpriteEffects.None, 0);
                        break;

                    case MessageID.IntroductionPickup:
                        sb.DrawString(sf, "Falling gerbils can pick up", new Vector2(402, 430), Color.Wheat, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                        sb.DrawString(sf, "useful items in the air", new Vector2(430, 475), Color.Wheat, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                        break;

                    case MessageID.IntroductionFlora:
                        sb.DrawString(sf, "Most flora detonate on contact with a gerbil", new Vector2(245, 200), Color.Wheat, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                        break;

                    case MessageID.IntroductionNoDemolish:
                        sb.DrawString(this.ScreenManager.SpriteFonts.MenuSpriteFont, "Demolition experts must avoid collateral damage", message.Position, Color.Wheat, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                        break;

                    case MessageID.NoDemolish:
                        sb.DrawString(sf, "Don't damage this", message.Position, Color.Wheat, 0, Vector2.Zero, scaleLetterBlock, SpriteEffects.None, 0);
                        break;
                }
            }
        }

        /// <summary>
        /// Draws one controller button glyph from the buttons font at the given position and scale.
        /// </summary>
        private void DrawMessageButton(Buttons button, float xPos, float yPos, float scale)
        {
            SpriteBatch sb = this.ScreenManager.SpriteBatch;
            SpriteFonts sfs = this.ScreenManager.SpriteFonts;
            sb.DrawString(sfs.ButtonsSpriteFont, sfs.GetStringForButton(button), new Vector2(xPos, yPos), Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Draws one line of tutorial text in the menu font, in wheat, at the given position and
        /// scale.
        /// </summary>
        private void DrawMessageString(string message, float xPos, float yPos, float scale)
        {
            SpriteBatch sb = this.ScreenManager.SpriteBatch;
            SpriteFont sf = this.ScreenManager.SpriteFonts.MenuSpriteFont;
            sb.DrawString(sf, message, new Vector2(xPos, yPos), Color.Wheat, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Draws actor HUD elements, then weapons, the fading level title and the play timer, or
        /// debug rectangles while diagnostics are on, and finally the cursor. Actor HUD alpha is
        /// 80% of the transition alpha, so 255 becomes 204.
        /// </summary>
        private void DrawHUD(float elapsedTime, SpriteBatch spriteBatch)
        {
            SpriteFonts sf = this.ScreenManager.SpriteFonts;
            SpriteFont menuSpriteFont = this.ScreenManager.SpriteFonts.MenuSpriteFont;

            // Draw hud actors
            foreach (var actor in _actors)
            {
                actor.DrawHUDElements(elapsedTime, spriteBatch, null, (byte)(this.TransitionAlpha * 0.8f));
            }

            // Draw HUD only during play, not during debug
            // Checking PhysicsSimulator EnableDiagnostics to update visible
            if (PhysicsSimulator.EnableDiagnostics == false)
            {
                // Draw HUD weapon
                this.DrawHUDWeapons(elapsedTime, spriteBatch, sf, menuSpriteFont);

                // Draw level info
                if (_crossfadeTimer > 0)
                {
                    // Opacity follows the remaining crossfade time: 1 s left gives about half
                    // alpha (127). The squared transition position lifts the title up to 100 px as
                    // the screen transitions; at position 0.5 it rises 25 px.
                    float fadeFactor = _crossfadeTimer / 2f;
                    float easeFactor = (float)Math.Pow(this.TransitionPosition, 2);
                    float scale = 1;
                    // Titles over 30 characters are drawn at 90% size. The origin is half the
                    // measured size, so the title is centred on (633, 110).
                    if (_currentLevelTitle != null && _currentLevelTitle.Length > 30)
                    {
                        scale = 0.9f;
                    }
                    Vector2 location = new Vector2(633, 110);
                    Vector2 size = menuSpriteFont.MeasureString(_currentLevelTitle) / 2;
                    Color color = Color.Wheat;
                    color.A = (byte)(fadeFactor * 255);

                    // Instant fade if gameplay screen has popped
                    if (this.ScreenState == ScreenState.Hidden)
                    {
                        color.A = this.TransitionAlpha;
                    }
                    location.Y = location.Y - (easeFactor * 100);
                    spriteBatch.DrawString(menuSpriteFont, _currentLevelTitle, location, color, 0, size, scale, SpriteEffects.None, 0);
                }

                // Draw clock no matter if sim is active/or static
                _playTimer.Draw(elapsedTime, spriteBatch, menuSpriteFont, this.TransitionAlpha);
            }
            else
            {
                // Show debug Rectangle coordinates for display and trigger
                DrawDebugRectangle(Dashboard.RectDisplay, spriteBatch, _lineBrushPurple);
                DrawDebugRectangle(Dashboard.RectTrigger, spriteBatch, _lineBrushYellow);
            }

            // Draw cursor
            _cursor.Draw(elapsedTime, spriteBatch, this.ScreenManager.SpriteFonts.DetailsFont, this.TransitionAlpha);
        }

        /// <summary>
        /// Draws an outline through the rectangle's corner points in order, then adds one more
        /// segment from the last point back to the first to close it.
        /// </summary>
        private void DrawDebugRectangle(Rectangle rectangle, SpriteBatch spriteBatch, LineBrush lineBrush)
        {
            List<Vector2> positions = rectangle.GetPointList();

            for (int i = 1; i < positions.Count; i++)
            {
                Vector2 first = positions[i - 1];
                lineBrush.Draw(spriteBatch, first, positions[i]);
            }
            lineBrush.Draw(spriteBatch, positions[positions.Count - 1], positions[0]);
        }

        /// <summary>
        /// Draws a button glyph, icon and "x N" count for each enabled weapon. Gatlings and bombs
        /// share the bomb slot, and regenerating bombs show the infinite icon instead of the normal
        /// one.
        /// </summary>
        private void DrawHUDWeapons(float elapsedTime, SpriteBatch sb, SpriteFonts sf, SpriteFont menuSpriteFont)
        {
            if (_gatlingsEnabled == true)
            {
                sb.DrawString(sf.ButtonsSpriteFont, sf.GetStringForButton(Buttons.A), new Vector2(_HUD_BombPosition.X - 88, _HUD_BombPosition.Y - 12), Color.White, 0, Vector2.Zero, 0.45f, SpriteEffects.None, 0);

                sb.Draw(_gatlingHUDTexture, new Vector2(_HUD_BombPosition.X - 52, _HUD_BombPosition.Y - 2), Color.White);

                sb.DrawString(this.ScreenManager.SpriteFonts.MenuSpriteFont, _gatlingsLeftString, _HUD_BombPosition, Color.Wheat);
            }

            if (_bombsEnabled == true)
            {
                sb.DrawString(sf.ButtonsSpriteFont, sf.GetStringForButton(Buttons.A), new Vector2(_HUD_BombPosition.X - 90, _HUD_BombPosition.Y - 12), Color.White, 0, Vector2.Zero, 0.45f, SpriteEffects.None, 0);
                if (_bombsRegenerate == true)
                {
                    _spriteBombInfinite.Draw(elapsedTime, sb, menuSpriteFont, this.TransitionAlpha);
                }
                else
                {
                    _spriteBomb.Draw(elapsedTime, sb, menuSpriteFont, this.TransitionAlpha);
                }
                sb.DrawString(menuSpriteFont, _bombsLeftString, _HUD_BombPosition, Color.Wheat);
            }

            if (_ropesEnabled == true)
            {
                sb.DrawString(sf.ButtonsSpriteFont, sf.GetStringForButton(Buttons.B), new Vector2(_HUD_RopePosition.X - 90, _HUD_RopePosition.Y - 10), Color.White, 0, Vector2.Zero, 0.45f, SpriteEffects.None, 0);
                _spriteRope.Draw(elapsedTime, sb, menuSpriteFont, this.TransitionAlpha);
                sb.DrawString(this.ScreenManager.SpriteFonts.MenuSpriteFont, _ropesLeftString, _HUD_RopePosition, Color.Wheat);
            }

            if (_disintsEnabled == true)
            {
                sb.DrawString(sf.ButtonsSpriteFont, sf.GetStringForButton(Buttons.Y), new Vector2(_HUD_DisintPosition.X - 90, _HUD_DisintPosition.Y - 10), Color.White, 0, Vector2.Zero, 0.45f, SpriteEffects.None, 0);
                _spriteDisint.Draw(elapsedTime, sb, menuSpriteFont, this.TransitionAlpha);
                sb.DrawString(this.ScreenManager.SpriteFonts.MenuSpriteFont, _disintsLeftString, _HUD_DisintPosition, Color.Wheat);
            }

            if (_slingshotsEnabled == true)
            {
                sb.DrawString(sf.ButtonsSpriteFont, sf.GetStringForButton(Buttons.X), new Vector2(_HUD_SlingshotPosition.X - 90, _HUD_SlingshotPosition.Y - 10), Color.White, 0, Vector2.Zero, 0.45f, SpriteEffects.None, 0);
                _spriteSlingshot.Draw(elapsedTime, sb, menuSpriteFont, this.TransitionAlpha);
                sb.DrawString(this.ScreenManager.SpriteFonts.MenuSpriteFont, _slingshotsLeftString, _HUD_SlingshotPosition, Color.Wheat);
            }
        }

        private void ConfirmGameCompleteAccepted(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(this.ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
        }

        #endregion Draw

        #region HandleInput

        /// <summary>
        /// Each weapon reads new presses, holds and releases of its own button or key. The out
        /// argument can change playerIndex, so later checks use the index of whichever pad last
        /// matched. The cursor mode is decided at the end from whether the rope or the slingshot is
        /// being held.
        /// </summary>
        protected override bool HandlePlayerInput(InputState input, PlayerIndex playerIndex, GameTime gameTime)
        {
            base.HandlePlayerInput(input, playerIndex, gameTime);

            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            #region Bombs

            bool isRopeJustActivated = false;
            bool isSlingshotActivated = false;
            if (_bombsEnabled)
            {
                // Bombs need a new A press or A key. Without bombs left, only an error sound
                // plays.
                if (input.IsNewButtonPress(Buttons.A, playerIndex, out playerIndex) || input.IsNewKeyPress(Keys.A, playerIndex, out playerIndex))
                {
                    // Bomb
                    if (_bombsLeft > 0)
                    {
                        // Fire!
                        UpdateWeaponUsageTime(gameTime);

                        // Create
                        Vector2 worldCursorPosition = _cursor.PositionWorld;
                        // The bomb is named after its cursor position and placed there in world
                        // space. Its timeout handler removes it from _bombs and updates the
                        // burning count.
                        Bomb b = new Bomb("" + worldCursorPosition, worldCursorPosition, 3.0f, 100f, this.PhysicsSimulator, this, this.ScreenManager);
                        b.Load(_screenManager.bombTexture);
                        b.OnTimeout += OnBomb_Timeout;
                        _bombs.Add(b);

                        // Update stacks
                        _bombsLeft -= 1;
                        _bombsBurning += 1;
                        _screenManager.AudioManager.PlaySound(SoundItemID.BombPlace, 0.6f, 0, b.PositionPanForAudio);
                        _screenManager.AudioManager.PlaySound(SoundItemID.Hiss, 1f, 0, b.PositionPanForAudio);
                    }
                    else
                    {
                        _screenManager.AudioManager.PlaySound(SoundItemID.MenuError, 1f, 0, _cursor.PositionPanForAudio);
                    }
                }
            }

            Vector2 worldCursorPositionMouse = _cursor.PositionWorld;
            if (_ropesEnabled)
            {
                // A new B press grabs the body under the cursor when no rope is active. The grab
                // needs ropes left and a dynamic body with a known actor; any other target plays
                // the error sound, and an empty spot does nothing.
                if (input.IsNewButtonPress(Buttons.B, playerIndex, out playerIndex) || input.IsNewKeyPress(Keys.B, playerIndex, out playerIndex))
                {
                    if (_mousePickSpring == null)
                    {
                        // Ensure cursor is sat on top of a dynamic body
                        _pickedGeomSpring = this.PhysicsSimulator.Collide(worldCursorPositionMouse);
                        if (_pickedGeomSpring != null)
                        {
                            if (_ropesLeft > 0)
                            {
                                // Fire ropes!
                                ActivatePhysicsAndTimerAndResetComboCounter();
                                UpdateWeaponUsageTime(gameTime);

                                // Create spring
                                _ropedActor = _actors.GetActorWithBodyTag(_pickedGeomSpring.Body.Tag);
                                if (_ropedActor != null && _ropedActor.Body != null && _ropedActor.Body.IsStatic == false)
                                {
                                    isRopeJustActivated = true;
                                    _ropedActor.IsRoped = true;
                                    _ropedActor.RopeConnectionPoint = worldCursorPositionMouse - _ropedActor.Position;

                                    _screenManager.AudioManager.PlaySound(SoundItemID.RopeAttach, 1f, 0, _ropedActor.PositionPanForAudio);
                                    // The spring ties the grabbed body's local point under the
                                    // cursor to a world point that starts at the cursor.
                                    // Breakpoint 185 is the error limit Update uses for snapping.
                                    _mousePickSpring = SpringFactory.Instance.CreateFixedLinearSpring(this.PhysicsSimulator, _pickedGeomSpring.Body, _pickedGeomSpring.Body.GetLocalPosition(worldCursorPositionMouse), worldCursorPositionMouse, 3f, 10f);
                                    _mousePickSpring.Breakpoint = 185f;
                                }
                                else
                                {
                                    _screenManager.AudioManager.PlaySound(SoundItemID.MenuError, 1f, 0, _cursor.PositionPanForAudio);
                                }
                            }
                            else
                            {
                                _screenManager.AudioManager.PlaySound(SoundItemID.MenuError, 1f, 0, _cursor.PositionPanForAudio);
                            }
                        }
                    }
                }
                else if (input.IsNewButtonRelease(Buttons.B, playerIndex) || input.IsNewKeyRelease(Keys.B, playerIndex, out playerIndex))
                {
                    // Break spring
                    isRopeJustActivated = false;
                    if (_mousePickSpring != null)
                    {
                        DestroyRope();
                    }
                }

                // While B is held, the spring's world end follows the cursor, which drags the
                // body.
                if (input.IsButtonHeld(Buttons.B, playerIndex) || input.IsKeyHeld(Keys.B, playerIndex))
                {
                    if (_mousePickSpring != null)
                    {
                        isRopeJustActivated = true;
                        _mousePickSpring.WorldAttachPoint = worldCursorPositionMouse;
                    }
                }
            }

            // Disint!
            Actor disintActor;
            if (_disintsEnabled)
            {
                // A new Y press removes the body and geom under the cursor from the simulator and
                // marks the actor inactive. Update then drops it in RemoveInactive. Targets that
                // are not disintegratable, or pressing with no disints left, play the error sound.
                if (input.IsNewButtonPress(Buttons.Y, playerIndex, out playerIndex) || input.IsNewKeyPress(Keys.Y, playerIndex, out playerIndex))
                {
                    // Ensure cursor is sat on top of a dynamic body
                    _pickedGeomSpring = this.PhysicsSimulator.Collide(worldCursorPositionMouse);
                    if (_pickedGeomSpring != null)
                    {
                        if (_disintsLeft > 0)
                        {
                            // Disint
                            disintActor = _actors.GetActorWithBodyTag(_pickedGeomSpring.Body.Tag);
                            if (disintActor != null && disintActor.IsDisintegratable)
                            {
                                // Fire!
                                ActivatePhysicsAndTimerAndResetComboCounter();
                                UpdateWeaponUsageTime(gameTime);

                                // Make local changes
                                this.PhysicsSimulator.Remove(_pickedGeomSpring.Body);
                                this.PhysicsSimulator.Remove(_pickedGeomSpring);
                                disintActor.IsActive = false;
                                _screenManager.AudioManager.PlaySound(SoundItemID.Disintegrate, 1f, 0, disintActor.PositionPanForAudio);
                                _disintsLeft -= 1;

                                // Warp and particles
                                if (_screenManager.WarpPostProcess != null)
                                {
                                    _screenManager.WarpPostProcess.AddWarpBubble(_cursor.PositionWorld);
                                }
                                _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.Disintegrator_03, disintActor.Position);
                            }
                            else
                            {
                                _screenManager.AudioManager.PlaySound(SoundItemID.MenuError, 1f, 0, _cursor.PositionPanForAudio);
                            }
                        }
                        else
                        {
                            _screenManager.AudioManager.PlaySound(SoundItemID.MenuError, 1f, 0, _cursor.PositionPanForAudio);
                        }
                    }
                }
            }

            #endregion Bombs

            #region Gatlings

            // A new A press fires one bullet at once. Holding A fires again each time the 0.1 s
            // countdown runs out, so about 0.35 s of holding adds shots near 0.1, 0.2 and 0.3 s,
            // each with a light rumble. Release resets the countdown.
            if (_gatlingsEnabled == true)
            {
                if (input.IsNewButtonPress(Buttons.A, playerIndex, out playerIndex) || input.IsNewKeyPress(Keys.A, playerIndex, out playerIndex))
                {
                    if (_gatlingsLeft > 0)
                    {
                        FireBullet(gameTime);
                    }
                    else
                    {
                        _screenManager.AudioManager.PlaySound(SoundItemID.MenuError, 1f, 0, _cursor.PositionPanForAudio);
                    }
                }
                else if (input.IsButtonHeld(Buttons.A, playerIndex) || input.IsKeyHeld(Keys.A, playerIndex))
                {
                    _gatlingTimeToAutoRepeatRemaining -= elapsedTime;
                    if (_gatlingTimeToAutoRepeatRemaining < 0 && _gatlingsLeft > 0)
                    {
                        // Fire
                        FireBullet(gameTime);

                        // Start again...
                        _gatlingTimeToAutoRepeatRemaining = 0.1f;

                        // Apply rumble
                        if (_rumbleManager != null)
                        {
                            _rumbleManager.SetRumble(0.2f, 0.1f);
                        }
                    }
                }
                else if (input.IsNewButtonRelease(Buttons.A, playerIndex) || input.IsNewKeyRelease(Keys.A, playerIndex, out playerIndex))
                {
                    _gatlingTimeToAutoRepeatRemaining = 0.1f;
                }
            }
            #endregion Gatlings

            #region Slingshots

            // A new X press on a dynamic body starts a slingshot from that body towards the cursor
            // and hides the cursor. With a gamepad the cursor is also frozen.
            Vector2 worldCursorPositionSling = _cursor.PositionWorld;
            if (_slingshotsEnabled)
            {
                if (input.IsNewButtonPress(Buttons.X, playerIndex, out playerIndex) || input.IsNewKeyPress(Keys.X, playerIndex, out playerIndex))
                {
                    if (_slingshot == null)
                    {
                        // Ensure cursor is sat on top of a dynamic body
                        _pickedGeomSlingshot = this.PhysicsSimulator.Collide(worldCursorPositionSling);
                        if (_pickedGeomSlingshot != null)
                        {
                            if (_slingshotsLeft > 0)
                            {
                                // The usage time is recorded once the geom and stock checks pass,
                                // even if the actor check below then plays the error sound.
                                UpdateWeaponUsageTime(gameTime);

                                _slingshotActor = _actors.GetActorWithBodyTag(_pickedGeomSlingshot.Body.Tag);
                                if (_slingshotActor != null && _slingshotActor.Body != null && _slingshotActor.Body.IsStatic == false)
                                {
                                    isSlingshotActivated = true;
                                    _slingshotActor.IsSlingshot = true;

                                    _screenManager.AudioManager.PlaySound(SoundItemID.RopeAttach, 1f, 0, _slingshotActor.PositionPanForAudio);
                                    _slingshot = new Slingshot(_slingshotActor.Position, worldCursorPositionSling + new Vector2(10f, 10f), this, _screenManager);

                                    // Hide the cursor
                                    _cursor.IsDrawn = false;

                                    // If keyboard or mouse input, stop repositioning and allow mouse point to remain for facilitating the slingshot action!
                                    if (_screenManager.UseMouse == false)
                                    {
                                        _cursor.IsMoveable = false;
                                    }
                                }
                                else
                                {
                                    _screenManager.AudioManager.PlaySound(SoundItemID.MenuError, 1f, 0, _cursor.PositionPanForAudio);
                                }
                            }
                            else
                            {
                                _screenManager.AudioManager.PlaySound(SoundItemID.MenuError, 1f, 0, _cursor.PositionPanForAudio);
                            }
                        }
                    }
                }
                else if (input.IsNewButtonRelease(Buttons.X, playerIndex) || input.IsNewKeyRelease(Keys.X, playerIndex, out playerIndex))
                {
                    isSlingshotActivated = false;
                    // On release, power of at least 0.05 launches the body and spends a slingshot;
                    // lower power cancels without spending one. Power 0.5 gives 40000 × Lerp(0.1,
                    // 1, 0.5) = 22000 along the aim, with Y negated before the force is applied.
                    if (_slingshot != null && _slingshot.Power >= 0.05f)
                    {
                        // Launch!
                        if (_slingshotActor != null && _slingshotActor.Body != null)
                        {
                            ActivatePhysicsAndTimerAndResetComboCounter();
                            _screenManager.AudioManager.PlaySound(SoundItemID.RopeSnap, 1f, 0, 0);

                            float forceModifier = (40000 * (MathHelper.Lerp(0.1f, 1, _slingshot.Power)));
                            Vector2 forceDirection = _slingshot.Direction * forceModifier;
                            forceDirection.Y = forceDirection.Y * -1;
                            _slingshotActor.Body.ApplyForce(forceDirection);
                        }
                        DestroySlingshot(true);
                    }
                    else if (_slingshot != null && _slingshot.Power < 0.05f)
                    {
                        DestroySlingshot(false);
                    }
                }

                // While X is held, the slingshot's end follows the cursor and recomputes power.
                // The cursor is fed the actor's screen position, and above 0.98 power a light
                // rumble plays.
                if (input.IsButtonHeld(Buttons.X, playerIndex) || input.IsKeyHeld(Keys.X, playerIndex))
                {
                    if (_slingshot != null)
                    {
                        isSlingshotActivated = true;
                        _slingshot.EndWorldPoint = worldCursorPositionSling;
                        _slingshot.Update();

                        // Update cursor position to react to slingshot
                        _cursor.UpdateFromDirectInput(_slingshotActor.PositionScreen);

                        // Rumble while near-full power
                        if (_rumbleManager != null)
                        {
                            if (_slingshot.Power > 0.98)
                            {
                                _rumbleManager.SetRumble(0.06f, 0.1f);
                            }
                        }
                    }
                }
            }
            #endregion Slingshots

            #region Flippers

            bool leftFlipper;
            bool rightFlipper;
            // Right shoulder or P pushes right-hand flippers, and left shoulder or O pushes
            // left-hand ones. Every matching flipper gets its own force and sound, and the push
            // also starts physics and the timer.
            if (_flippersActive == true)
            {
                leftFlipper = false;
                rightFlipper = false;

                if (input.IsNewButtonPress(Buttons.RightShoulder, playerIndex, out playerIndex) || input.IsNewKeyPress(Keys.P, playerIndex, out playerIndex))
                {
                    rightFlipper = true;
                }
                if (input.IsNewButtonPress(Buttons.LeftShoulder, playerIndex, out playerIndex) || input.IsNewKeyPress(Keys.O, playerIndex, out playerIndex))
                {
                    leftFlipper = true;
                }

                foreach (Block flipper in _flippers)
                {
                    if ((leftFlipper == true && flipper.FlipperHandednessIsLeft == true) || (rightFlipper == true && flipper.FlipperHandednessIsLeft == false))
                    {
                        ActivatePhysicsAndTimerAndResetComboCounter();
                        flipper.Body.ApplyForce(flipper.FlipperForce);
                        _screenManager.AudioManager.PlaySound(flipper.SoundItemID, 1f, 0, flipper.PositionPanForAudio);
                    }
                }
            }

            #endregion Flippers

            // Cursor update
            _cursorMode = CursorMode.Cursor;
            // When the rope and slingshot are both active the rope cursor wins, as it does when
            // only the rope is active.
            if (isRopeJustActivated == true && isSlingshotActivated != false)
            {
                _cursorMode = CursorMode.Rope;
            }
            else if (isRopeJustActivated == true)
            {
                _cursorMode = CursorMode.Rope;
            }
            else if (isSlingshotActivated == true)
            {
                _cursorMode = CursorMode.Slingshot;
            }

            return true;
        }

        /// <summary>
        /// Bullets live in the bomb list, so they update, draw and time out with bombs. Their
        /// timeout handler leaves _bombsBurning untouched.
        /// </summary>
        private void FireBullet(GameTime gameTime)
        {
            ActivatePhysicsAndTimerAndResetComboCounter();
            UpdateWeaponUsageTime(gameTime);

            // Create
            Vector2 worldCursorPosition = _cursor.PositionWorld;
            Bullet b = new Bullet("" + worldCursorPosition, worldCursorPosition, 0.05f, 50f, this.PhysicsSimulator, this, this.ScreenManager);
            b.Load();
            b.OnTimeout += OnBomb_Timeout;
            _bombs.Add(b);

            // Update stacks
            _gatlingsLeft -= 1;
            _screenManager.AudioManager.PlaySound(SoundItemID.BulletFire, 1f, 0, b.PositionPanForAudio);
        }

        /// <summary>
        /// Any weapon use restarts the idle-sound timer. The first use stores the game time in ms
        /// as the first usage; later uses overwrite the last usage.
        /// </summary>
        private void UpdateWeaponUsageTime(GameTime gameTime)
        {
            _timerSinceLastWeapon = 0;
            // Zero means no weapon has been used yet.
            if (this._weaponUsageTime_First == 0)
            {
                this._weaponUsageTime_First = (float)gameTime.TotalGameTime.TotalMilliseconds;
            }
            else
            {
                this._weaponUsageTime_Last = (float)gameTime.TotalGameTime.TotalMilliseconds;
            }
        }

        /// <summary>
        /// Adds one unit of a weapon and plays its sparks at the matching HUD slot. A bomb also
        /// raises the regeneration cap, so regeneration can refill to the new total. Icons fade
        /// from zero to replay their appear animation, and gatlings have no icon to refresh.
        /// </summary>
        public void AddPickupItem(PickupType pickupType)
        {
            Vector2 iconOffset = new Vector2(-22, 27);
            switch (pickupType)
            {
                case PickupType.Bomb:
                    // The bomb setter floats the new count itself, so no extra floating text is
                    // created here.
                    _bombsLeft += 1;
                    _bombsMaximum += 1;
                    _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.ScoreSparks_NoCamera_01, _HUD_BombPosition + iconOffset);
                    if (_bombsRegenerate == true)
                    {
                        _spriteBombInfinite.SetFade(0);
                        _spriteBombInfinite.IsVisible = true;
                    }
                    else
                    {
                        _spriteBomb.SetFade(0);
                        _spriteBomb.IsVisible = true;
                    }
                    break;

                case PickupType.Rope:
                    _ropesLeft += 1;
                    // The string is read after the increment, so it shows the new count.
                    _screenManager.EffectsManager.CreateEffectGeneric_Stationary(_HUD_RopePosition, _ropesLeftString, Color.Wheat);
                    _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.ScoreSparks_NoCamera_01, _HUD_RopePosition + iconOffset);
                    _spriteRope.SetFade(0);
                    _spriteRope.IsVisible = true;
                    break;

                case PickupType.Disintegrator:
                    _disintsLeft += 1;
                    _screenManager.EffectsManager.CreateEffectGeneric_Stationary(_HUD_DisintPosition, _disintsLeftString, Color.Wheat);
                    _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.ScoreSparks_NoCamera_01, _HUD_DisintPosition + iconOffset);
                    _spriteDisint.SetFade(0);
                    _spriteDisint.IsVisible = true;
                    break;

                case PickupType.Gatling:
                    _gatlingsLeft += 1;
                    _screenManager.EffectsManager.CreateEffectGeneric_Stationary(_HUD_BombPosition, _gatlingsLeftString, Color.Wheat);
                    _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.ScoreSparks_NoCamera_01, _HUD_BombPosition + iconOffset);
                    break;

                case PickupType.Slingshot:
                    _slingshotsLeft += 1;
                    _screenManager.EffectsManager.CreateEffectGeneric_Stationary(_HUD_SlingshotPosition, _slingshotsLeftString, Color.Wheat);
                    _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.ScoreSparks_NoCamera_01, _HUD_SlingshotPosition + iconOffset);
                    _spriteSlingshot.SetFade(0);
                    _spriteSlingshot.IsVisible = true;
                    break;
            }
        }

        /// <summary>
        /// Called by every weapon and flipper action. It enables a frozen simulator, starts and
        /// shows the play timer, and resets the combo counter to 0.
        /// </summary>
        private void ActivatePhysicsAndTimerAndResetComboCounter()
        {
            if (this.PhysicsSimulator.Enabled == false)
            {
                this.PhysicsSimulator.Enabled = true;
            }

            _playTimer.IsRunning = true;
            if (_playTimer.IsVisible == false)
            {
                _playTimer.IsVisible = true;
            }

            // Reset combo
            this._screenManager.LevelRepository.SetComboCounterAbsolute(0);
        }

        /// <summary>
        /// Clears the roped flag and disposes the spring if it is still live, then spends one rope
        /// with the count floored at 0.
        /// </summary>
        private void DestroyRope()
        {
            if (_ropedActor != null)
            {
                _ropedActor.IsRoped = false;
            }
            if (_mousePickSpring != null && _mousePickSpring.IsDisposed == false)
            {
                _mousePickSpring.Dispose();
                _mousePickSpring = null;
            }

            _ropesLeft -= 1;
            if (_ropesLeft < 0)
            {
                _ropesLeft = 0;
            }
        }

        /// <summary>
        /// Kills the current slingshot with or without decrement of available slingshots.
        /// You should call with false only if power is insufficient to shoot (say via right-click)
        /// </summary>
        /// <param name="decrementAvailableSlingshots"></param>
        private void DestroySlingshot(bool decrementAvailableSlingshots)
        {
            // Restore cursor visibility
            _cursor.IsDrawn = true;
            // Cursor drawing and movement are restored whichever way the slingshot ended.
            _cursor.IsMoveable = true;

            if (_slingshotActor != null)
            {
                _slingshotActor.IsSlingshot = false;
                _slingshotActor = null;
            }
            if (_slingshot != null)
            {
                _slingshot = null;
            }

            if (decrementAvailableSlingshots == true)
            {
                // The count is floored at 0, so it never goes negative.
                _slingshotsLeft -= 1;
                if (_slingshotsLeft < 0)
                {
                    _slingshotsLeft = 0;
                }
            }
        }

        /// <summary>
        /// Called when a bomb or bullet times out. It starts physics and the timer, unsubscribes
        /// and drops the sender from _bombs. Only real bombs reduce the burning count and start the
        /// 0.55 s bloom flash.
        /// </summary>
        private void OnBomb_Timeout(Bomb sender, Vector2 position)
        {
            this.ActivatePhysicsAndTimerAndResetComboCounter();

            sender.OnTimeout -= OnBomb_Timeout;
            _bombs.Remove(sender);

            // Bullets do not count as burning bombs
            if (sender is Bullet)
            {
                return;
            }
            _bombsBurning -= 1;

            _bombFlashTimer = 0.55f;
        }

        /// <summary>
        /// A pass is ignored once the level has failed. Any of the three flags marks a wipeout, and
        /// the reason is picked in the order single item, then fast deploy, then high speed.
        /// </summary>
        private void OnThreshold_LevelPassed(object sender, ThresholdEventArgs e)
        {
            if (_levelStatus != LevelStatus.Failed)
            {
                _levelStatus = LevelStatus.Passed;
                _playTimer.IsRunning = false;

                if (e.IsCool == true || e.IsSingle == true || e.IsFast == true)
                {
                    // Display wipeout
                    _levelStatusWipeout = true;

                    if (e.IsSingle == true)
                    {
                        _levelStatusWipeoutReason = LevelStatusWipeoutReason.SingleItem;
                    }
                    else if (e.IsFast == true)
                    {
                        _levelStatusWipeoutReason = LevelStatusWipeoutReason.FastDeploy;
                    }
                    else if (e.IsCool == true)
                    {
                        _levelStatusWipeoutReason = LevelStatusWipeoutReason.HighSpeed;
                    }
                }
            }
        }

        /// <summary>
        /// A failure reported by a threshold is ignored after a wipeout pass, so a wipeout cannot
        /// be turned into a loss.
        /// </summary>
        private void OnThreshold_LevelFailed(object sender, EventArgs e)
        {
            if (_levelStatusWipeout == true)
            {
                return;
            }

            _levelStatus = LevelStatus.Failed;
            _levelStatusFailureReason = LevelStatusFailureReason.NoStuff;
            _playTimer.IsRunning = false;
        }

        /// <summary>
        /// Timeouts set Failed without checking for a wipeout or an earlier pass.
        /// </summary>
        private void OnPlayTimer_LevelTimedOut(object sender, EventArgs e)
        {
            _levelStatus = LevelStatus.Failed;
            _levelStatusFailureReason = LevelStatusFailureReason.TimedOut;
            _playTimer.IsRunning = false;
        }

        private int _failureCollisionAudioRemaining = 2;

        /// <summary>
        /// Hitting a failure block fails the level unless a wipeout was already recorded. It starts
        /// the sirens on every RedFailure block, and the alarm sound plays for at most the first
        /// two such collisions on this screen.
        /// </summary>
        private void OnActor_FailureBlockCollision(object sender, ActorCollisionEventArgs e)
        {
            if (_levelStatusWipeout == true)
            {
                return;
            }
            _levelStatus = LevelStatus.Failed;
            _levelStatusFailureReason = LevelStatusFailureReason.HitAFailureBlock;
            _playTimer.IsRunning = false;

            // Trigger the sirens
            Block b;
            foreach (Actor a in _actors)
            {
                if (a is Block)
                {
                    b = (Block)a;
                    if (b.BlockPersonality == BlockPersonality.RedFailure)
                    {
                        b.FailureCollisionHappened();
                    }
                }
            }

            if (_failureCollisionAudioRemaining > 0)
            {
                _screenManager.AudioManager.PlaySound(SoundItemID.Alarm, 1f, 0, e.PositionPanForAudio);
                _failureCollisionAudioRemaining -= 1;
            }
        }

        #endregion HandleInput

        #region Dispose

        /// <summary>
        /// The four events are static, so they hold references to this screen until the handlers
        /// are removed. Without this, old screens would stay alive and react to events from later
        /// levels.
        /// </summary>
        public override void Dispose()
        {
            Threshold.EventOnLevelFailed -= OnThreshold_LevelFailed;
            Threshold.EventOnLevelPassed -= OnThreshold_LevelPassed;
            PlayTimer.EventOnLevelTimedOut -= OnPlayTimer_LevelTimedOut;
            Actor.EventFailureBlockCollision -= OnActor_FailureBlockCollision;

            foreach (Actor actor in _actors)
            {
                actor.Dispose();
            }

            base.Dispose();
        }

        #endregion Dispose

        #region Variables

        private enum LevelStatusFailureReason
        {
            NoStuff,
            HitAFailureBlock,
            TimedOut
        }

        private enum LevelStatusWipeoutReason
        {
            SingleItem,
            FastDeploy,
            HighSpeed,
            Auto,
            Repeat
        }

        private enum LevelWipeoutMode
        {
            Normal,
            Auto,
            Repeat
        }

        public Texture2D _blankTexture;

        // HUD
        private Texture2D _ropeHUDTexture;

        private Texture2D _disintHUDTexture;
        private Texture2D _gatlingHUDTexture;
        private Texture2D _slingshotHUDTexture;
        private Texture2D _wipeoutHUDTexture;
        private Texture2D _gradientSkyTexture;

        // Background colours
        private Color _skyUpperColor;

        private Color _skyLowerColor;

        // Parallax scroll motion
        private float _motion;

        /// <summary>
        /// Pickup types that carried an explicit "PickupType" property. It stays null when the
        /// level has no Pickups layer.
        /// </summary>
        private List<PickupType> _pickupTypesUsed;

        // Ropes
        private FixedLinearSpring _mousePickSpring;

        /// <summary>
        /// The geom last found under the cursor by the rope or disintegrator press; both weapons
        /// write to this field.
        /// </summary>
        private Geom _pickedGeomSpring;
        private float _ropeAudioTimer;
        private Actor _ropedActor;

        // Slingshots
        private Slingshot _slingshot;

        private Geom _pickedGeomSlingshot;
        /// <summary>
        /// The actor held by the active slingshot; DestroySlingshot clears it.
        /// </summary>
        private Actor _slingshotActor;
        /// <summary>
        /// HUD slot positions are computed in LoadContent_WeaponsAndHUDSprites and used for icons,
        /// counts and pickup sparks.
        /// </summary>
        private Vector2 _HUD_BombPosition;
        private Vector2 _HUD_RopePosition;
        private Vector2 _HUD_DisintPosition;
        private Vector2 _HUD_SlingshotPosition;

        // Both chains and weld are saved initially
        private List<PathItem> _chainListAsPathItem = new List<PathItem>();

        private List<PathItem> _weldListAsPathItem = new List<PathItem>();

        // Chains are stored as list of bodies as a path
        private List<Path> _chainListAsPath = new List<Path>();

        private Texture2D _chainTextureFront;
        private Vector2 _chainTextureFrontOrigin;
        private Texture2D _chainTextureLink;
        private Vector2 _chainTextureLinkOrigin;
        private LineBrush _lineBrushPurple;
        private LineBrush _lineBrushYellow;
        private Texture2D _inactivityControllerDebugTexture;

        // Water efffect
        private Effect _waterEffect;

        /// <summary>
        /// Grey fallback that the first rectangle in the Water layer replaces with its fill colour.
        /// </summary>
        private Color _waterColor = new Color(140, 140, 140, 255);

        /// <summary>
        /// Delay before a new random background fade texture is chosen.
        /// </summary>
        private float _fadeMascotImageTimer = 0.5f;

        /// <summary>
        /// Selects the shader water path in Draw. When it is false, a positive water level falls
        /// back to the flat half-transparent strip.
        /// </summary>
        private bool _waterIsActive = true;

        #endregion Variables
    }
}
