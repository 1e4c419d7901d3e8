namespace GP
{
	using System;
	using System.Collections.Generic;
	using System.Xml.Serialization;

	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.GamerServices;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;

	using Anim2D;


	using SpriteSheetRuntime;
	using GP.Audio;


    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields


        /// <summary>
        /// Null until a controller first claims the game. The setter treats the change from null to
        /// a value as its cue to ask for a save device.
        /// </summary>
        private PlayerIndex? _controllingPlayerLastSeen;
        private Engine _engine;
        private GP.Audio.AudioManager _audioManager;
        private EffectsManager _effectsManager;
        private EffectsManager _effectsManagerMenus;
        private bool _paused;

        private readonly List<GameScreen> _screens = new List<GameScreen>();
        private readonly List<GameScreen> _screensToUpdate = new List<GameScreen>();
        private readonly InputState _input = new InputState();

        public Texture2D blankTexture;

        public Texture2D bombTexture;
        public Texture2D bombInfiniteTexture;
        public Texture2D markerTexture;
        public Texture2D LetterBracketLeft;
        public Texture2D LetterBracketRight;
        public Texture2D LetterBracketLeftNarrow;
        public Texture2D LetterBracketRightNarrow;
        public Texture2D LetterBracketLeftWide;
        public Texture2D LetterBracketRightWide;
        public Texture2D groundTexture;

        public Texture2D HeartTexture;
        public List<Texture2D> BulletHoleTextures;

        private List<Texture2D> _backgroundFadeTextures;
        private Texture2D _backgroundFadeTextureCurrent;
        private Vector2 _interstitialOrigin;

        bool isInitialized;

        public PlayerIndex? ControllingPlayerLastSeen
        {
            get
            {
                return this._controllingPlayerLastSeen;
            }

            set
            {
                // Prompts only on the first assignment of a player, and only while no storage
                // device is chosen. Later changes of player, or a reset to null, never prompt.
                if (!this._controllingPlayerLastSeen.HasValue
                    && value.HasValue
                    && !this._levelRepository.StorageDeviceHasBeenSelected)
                {
                    this._levelRepository.PromptForSaveDevice();
                }

                this._controllingPlayerLastSeen = value;
            }
        }

        /// <summary>
        /// Accessor for the Engine
        /// </summary>
        public Engine Engine
        {
            get { return this._engine; }
        }

        /// <summary>
        /// Accessor for the AudioManager
        /// </summary>
        public GP.Audio.AudioManager AudioManager
        {
            get { return this._audioManager; }
        }

        /// <summary>
        /// Accessor for the EffectsManager.
        /// </summary>
        public EffectsManager EffectsManager
        {
            get
            {
                return this._effectsManager;
            }
        }

        /// <summary>
        /// Accessor for the Menus EffectsManager.
        /// </summary>
        public EffectsManager EffectsManagerMenus
        {
            get
            {
                return this._effectsManagerMenus;
            }
        }

        /// <summary>
        /// Accessor for the GameIsPaused property
        /// </summary>
        public bool IsGamePaused
        {
            get { return this._paused; }
            set { this._paused = value; }
        }

        /// <summary>
        /// True if we have finished the game and have the machine gun or success of all the
        /// gerbils.
        /// If true then the editor can have the machine gun selectly but also the normal bomb
        /// if machine gun is not available.
        /// </summary>
        public bool IsMachineGunVisibleInMenu
        {
            get
            {
                return this._levelRepository.GetMachineGunAvailablity();
            }
        }

        /// <summary>
        /// True if we are to use the machine gun otherwise a normal bomb.
        /// </summary>
        public bool UseMachineGun { get; set; }

        /// <summary>
        /// True to show debug information for audio playback. Main UI will
        /// show the values.
        /// </summary>
        public bool DebugAudioEnabled { get; set; }

        /// <summary>
        /// True to play with animation debugging. Main UI will
        /// allow switching of animation and the bounding boxes will
        /// also be shown.
        /// </summary>
        public bool DebugAnimationEnabled { get; set; }

        /// <summary>
        /// Accessor for the control mode that we are using.
        /// True if we are using the mouse.
        /// </summary>
        public bool UseMouse { get; set; }

        /// <summary>
        /// Accessor for the ExplosionsRumble property.
        /// </summary>
        public bool UseRumble { get; set; }
        
        /// <summary>
        /// A default content manager shared by all the screens. This saves
        /// each screen having to bother creating their own local instance.
        /// </summary>
        public ContentManager ContentManager
        {
            get { return this._contentManager; }
        }

        /// <summary>
        /// Accessor for the animation repository.
        /// </summary>
        public AnimationRepository AnimationRepository
        {
            get { return this._animationRepository; }
        }

        /// <summary>
        /// A default SpriteBatch shared by all the screens. This saves
        /// each screen having to bother creating their own local instance.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return this._spriteBatch; }
        }

        public SpriteFonts SpriteFonts
        {
            get { return this._spriteFonts; }
        }

        public LevelRepository LevelRepository
        {
            get { return this._levelRepository; }
        }

        public SpriteSheet GlobalSpriteSheet
        {
            get { return this._globalSpriteSheet; }
        }

        public Curve CurveUp
        {
            get { return this._curveUp; }
        }

        public Curve CurveDown
        {
            get { return this._curveDown; }
        }
        public Curve CurveWobble
        {
            get { return this._curveWobble; }
        }
        public Curve CurveFuse
        {
            get { return this._curveFuse; }
        }
        public Curve CurveBounceWindow
        {
            get { return this._curveBounceWindow; }
        }
        public Curve CurveBounceWindow_H
        {
            get { return this._curveBounceWindow_H; }
        }
        public Curve CurveBounceWindow_V
        {
            get { return this._curveBounceWindow_V; }
        }
        public Curve CurveBounceWindow_A
        {
            get { return this._curveBounceWindow_A; }
        }
        public Curve CurveBounceWindow_R
        {
            get { return this._curveBounceWindow_R; }
        }

        public Texture2D LevelBadge_Gold { get; set; }
        public Texture2D LevelBadge_Silver { get; set; }
        public Texture2D LevelBadge_Bronze { get; set; }

        public Texture2D GoldStar { get; set; }


        public Texture2D FloraHeavenPenguinHalo { get; set; }
        public Texture2D FloraHeavenPenguinHarp { get; set; }

        /// <summary>
        /// Accessors for the off screen render target used for post processing
        /// </summary>
        public ResolveTexture2D FullScreenResolveTexture
        {
            get { return this._fullScreenResolveTexture; }
            set { this._fullScreenResolveTexture = value; }
        }
        public WarpPostProcess WarpPostProcess
        {
            get { return this._warpPostProcess; }
        }

        public RenderTarget2D OffscreenRenderTarget
        {
            get { return this._offscreenRenderTarget; }
            set { this._offscreenRenderTarget = value; }
        }

        public Rectangle OffscreenRenderTargetRectangle
        {
            get { return this._offscreenRenderTargetRectangle; }
            set { this._offscreenRenderTargetRectangle = value; }
        }

        /// <summary>
        /// Gets The center of the screen (view)
        /// </summary>
        public Vector2 ScreenCenter
        {
            // Dividing by 2.0f keeps the half pixel on odd sizes, so a width of 1279 gives 639.5.
            get { return new Vector2(Game1.ScreenX / 2.0f, Game1.ScreenY / 2.0f); }
        }

        /// <summary>
        /// Returns the screen width
        /// </summary>
        public int ScreenWidth
        {
            get { return Game1.ScreenX; }
        }

        /// <summary>
        /// Returns the screen height
        /// </summary>
        public int ScreenHeight
        {
            get { return Game1.ScreenY; }
        }

        /// <summary>
        /// If true, the manager prints out a list of all the screens
        /// each time it is updated. This can be useful for making sure
        /// everything is being added and removed at the right times.
        /// </summary>
        public bool TraceEnabled
        {
            get { return this._traceEnabled; }
            set { this._traceEnabled = value; }
        }
        bool _traceEnabled;
        #endregion

        /// <summary>
        /// Disposes every screen still on the stack, then empties both lists so nothing updates or
        /// draws a disposed screen afterwards.
        /// </summary>
        void Game_Exiting(object sender, EventArgs e)
        {
            foreach (GameScreen screen in this._screens)
                screen.Dispose();

            this._screens.Clear();
            this._screensToUpdate.Clear();
        }

        //Data
        private Game _game;
        private ContentManager _contentManager;

        private AnimationRepository _animationRepository;

        private SpriteBatch _spriteBatch;

        private SpriteFonts _spriteFonts;

        private LevelRepository _levelRepository;

        private SpriteSheet _globalSpriteSheet;
        private Curve _curveUp;
        private Curve _curveDown;
        private Curve _curveWobble;
        private Curve _curveFuse;
        private Curve _curveBounceWindow;
        private Curve _curveBounceWindow_H;
        private Curve _curveBounceWindow_V;
        private Curve _curveBounceWindow_A;
        private Curve _curveBounceWindow_R;

        private ResolveTexture2D _fullScreenResolveTexture;
        private WarpPostProcess _warpPostProcess;
        private RenderTarget2D _offscreenRenderTarget;
        private Rectangle _offscreenRenderTargetRectangle;

        private IGraphicsDeviceService _graphicsDeviceService;


        public ScreenManager(Game game)
            : base(game)
        {
            // GP: store services in game service container.
            game.Services.AddService(typeof(ScreenManager), this);

            // This is a separate content manager from Game.Content. LoadContent fetches the sprite
            // sheet through Game.Content and nearly all other shared art through this one.
            this._contentManager = new ContentManager(game.Services);

            // Access graphics services
            this._graphicsDeviceService = (IGraphicsDeviceService)game.Services.GetService(typeof(IGraphicsDeviceService));

            // Hooked in the constructor, so screens are disposed at exit even if Initialize never
            // ran.
            game.Exiting += this.Game_Exiting;

            if (this._graphicsDeviceService == null)
                throw new InvalidOperationException("No graphics device service.");

            this._game = game;
        }


        public override void Initialize()
        {
            // Set control method to gamepad
            this.UseMouse = false;

            // Set control with rumble feedback to optional
            this.UseRumble = true;

            // GP: Create new sprite fonts.
            this._spriteFonts = new SpriteFonts(this.ContentManager);

            // GP: Create new level repository.
            this._levelRepository = new LevelRepository(this);
            // The repositories must exist before the screen loop below, because screens may reach
            // them through the manager during Initialize.
            this._levelRepository.Initialize();

            // GP: Create and initialise animation repository
            this._animationRepository = new AnimationRepository();
            this._animationRepository.Initialise();


            // GP: Retrieve the global audio manager.
            this._audioManager = (AudioManager)Game1.GameServices.GetService(typeof(AudioManager));


            // GP: Retrieve the global effects manager.
            this._effectsManager = (EffectsManager)Game1.GameServices.GetService(typeof(EffectsManager));
            // The menu effects manager is looked up under the IEffectsManager interface type, so
            // it is a different service entry from the gameplay manager above.
            this._effectsManagerMenus = (EffectsManager)Game1.GameServices.GetService(typeof(ProjectMercury.IEffectsManager));


            // GP: Create new engine implementation.
            this._engine = new Engine(this.Game);
            this._engine.Initialise();


            // GP: Initialise all of the screens
            foreach (GameScreen screen in this._screens)
                screen.Initialize();

            base.Initialize();
            // base.Initialize runs LoadContent, so screens already queued load their content
            // there. The flag is raised only after that, and from then on AddScreen loads each new
            // screen's content itself.
            this.isInitialized = true;
        }


        protected override void LoadContent()
        {
            // Load content belonging to the screen manager.
            ContentManager content = this.Game.Content;


            // GP: Load SpriteSheets.
            this._globalSpriteSheet = content.Load<SpriteSheet>("SpriteSheet");


            // GP: Create a single instance of SpriteBatch for all HUD drawing
            this._spriteBatch = new SpriteBatch(this.GraphicsDevice);


            // GP: Set the bullethole textures
            this.BulletHoleTextures = new List<Texture2D>(4);
            this.BulletHoleTextures.Add(this._contentManager.Load<Texture2D>("Content/Textures/Levels/BulletHoleA"));


            // GP: Load heart texture
            this.HeartTexture = this._contentManager.Load<Texture2D>("Content/particle_heart");

            // GP: Load default textures
            this.blankTexture = this._contentManager.Load<Texture2D>("Content/Textures/System/blank");
            this.bombTexture = this._contentManager.Load<Texture2D>("Content/Textures/HUD/bomb");
            this.bombInfiniteTexture = this._contentManager.Load<Texture2D>("Content/Textures/HUD/bomb_infinite");
            this.markerTexture = this._contentManager.Load<Texture2D>("Content/Textures/HUD/OffScreenArrow");


            // GP: Ground backdrop
            this.groundTexture = this._contentManager.Load<Texture2D>("Content/Textures/Menus/menu_ground");

            this.LetterBracketLeft = this._contentManager.Load<Texture2D>("Content/Textures/Menus/LetterBorderL");
            this.LetterBracketRight = this._contentManager.Load<Texture2D>("Content/Textures/Menus/LetterBorderR");
            this.LetterBracketLeftNarrow = this._contentManager.Load<Texture2D>("Content/Textures/Menus/LetterBorderLNarrow");
            this.LetterBracketRightNarrow = this._contentManager.Load<Texture2D>("Content/Textures/Menus/LetterBorderRNarrow");
            this.LetterBracketLeftWide = this._contentManager.Load<Texture2D>("Content/Textures/Menus/LetterBorderLBig");
            this.LetterBracketRightWide = this._contentManager.Load<Texture2D>("Content/Textures/Menus/LetterBorderRBig");


            // GP: Get the mascot background textures
            this._backgroundFadeTextures = new List<Texture2D>(10);
            this._backgroundFadeTextures.Add(this._contentManager.Load<Texture2D>("Content/Textures/MenusInterstitial/MascotArmy"));
            this._backgroundFadeTextures.Add(this._contentManager.Load<Texture2D>("Content/Textures/MenusInterstitial/MascotBaby"));
            this._backgroundFadeTextures.Add(this._contentManager.Load<Texture2D>("Content/Textures/MenusInterstitial/MascotBlank"));
            this._backgroundFadeTextures.Add(this._contentManager.Load<Texture2D>("Content/Textures/MenusInterstitial/MascotBone"));
            this._backgroundFadeTextures.Add(this._contentManager.Load<Texture2D>("Content/Textures/MenusInterstitial/MascotLion"));
            this._backgroundFadeTextures.Add(this._contentManager.Load<Texture2D>("Content/Textures/MenusInterstitial/MascotNinja"));
            this._backgroundFadeTextures.Add(this._contentManager.Load<Texture2D>("Content/Textures/MenusInterstitial/MascotPirate"));
            this._backgroundFadeTextures.Add(this._contentManager.Load<Texture2D>("Content/Textures/MenusInterstitial/MascotRobe"));
            this._backgroundFadeTextures.Add(this._contentManager.Load<Texture2D>("Content/Textures/MenusInterstitial/MascotRobo"));
            this._backgroundFadeTextures.Add(this._contentManager.Load<Texture2D>("Content/Textures/MenusInterstitial/MascotSword"));

            // Calculate origin using the first texture.
            Texture2D texture = this._backgroundFadeTextures[0];
            // Every mascot is drawn around this single origin, so all of them are expected to
            // share the first texture's size. Integer halving drops the odd pixel, so a width of
            // 1023 gives 511. The list must be filled before this line, because index 0 is read
            // here.
            this._interstitialOrigin = new Vector2(texture.Width / 2, texture.Height / 2);

            // Set the current background texture based on last seen.
            this.SetNewRandomBackgroundFadeTexture();


            // Tell each of the screens to load their content.
            foreach (GameScreen screen in this._screens)
                screen.LoadContent();


            // GP: Load level and animation specific content.
            this._levelRepository.LoadContent();
            this._animationRepository.LoadContent();


            // GP: Additional textures
            this._contentManager.Load<Texture2D>("Content/Textures/Levels/cloud_01");


            // GP: Load animation curves.			
            this._curveDown = this._contentManager.Load<Curve>("Content/Curves/CurveDown");
            this._curveUp = this._contentManager.Load<Curve>("Content/Curves/CurveUp");
            this._curveWobble = this._contentManager.Load<Curve>("Content/Curves/CurveWobble");
            this._curveFuse = this._contentManager.Load<Curve>("Content/Curves/CurveFuse");
            this._curveBounceWindow = this._contentManager.Load<Curve>("Content/Curves/CurveBounceWindow");
            this._curveBounceWindow_H = this._contentManager.Load<Curve>("Content/Curves/CurveBounceWindow_H");
            this._curveBounceWindow_V = this._contentManager.Load<Curve>("Content/Curves/CurveBounceWindow_V");
            this._curveBounceWindow_A = this._contentManager.Load<Curve>("Content/Curves/CurveBounceWindow_A");
            this._curveBounceWindow_R = this._contentManager.Load<Curve>("Content/Curves/CurveBounceWindow_R");


            // GP: Load level end score badges.
            this.LevelBadge_Gold = this._contentManager.Load<Texture2D>("Content/Textures/Menus/GoldStar");
            this.LevelBadge_Silver = this._contentManager.Load<Texture2D>("Content/Textures/Menus/SilverStar");
            this.LevelBadge_Bronze = this._contentManager.Load<Texture2D>("Content/Textures/Menus/BronzeStarB");
            this.GoldStar = this._contentManager.Load<Texture2D>("Content/Textures/Menus/level_completedgold");


            // GP: Load character edit novelty hats
            this.FloraHeavenPenguinHarp = this._contentManager.Load<Texture2D>("Content/Textures/Levels/HarpBlank");
            this.FloraHeavenPenguinHalo = this._contentManager.Load<Texture2D>("Content/Textures/Levels/HaloBlank");


            // GP: Create render target for copying frame buffer.
            PresentationParameters pp = this._game.GraphicsDevice.PresentationParameters;


            // GP: Create render target that is same size as backbuffer with copy for the full scene.
            // Create resolve texture for main render target.
            SurfaceFormat format = pp.BackBufferFormat;
            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            // The resolve texture matches the back buffer's size and format so a whole frame can
            // be copied into it. It has one mip level.
            this._fullScreenResolveTexture = new ResolveTexture2D(this.GraphicsDevice, width, height, 1, format);


            // Create small target texture for a focus on the gerbil.
            int tx = width / 3;
            // Both sides use a third of the width, so the target is square. For example, a
            // 1280x720 back buffer gives 426x426.
            this._offscreenRenderTarget = new RenderTarget2D(this.GraphicsDevice, tx, tx, false, format, DepthFormat.None);
            // The rectangle is read back from the created target, so it always matches the
            // target's real size.
            this._offscreenRenderTargetRectangle = new Rectangle(0, 0, this._offscreenRenderTarget.Width, this._offscreenRenderTarget.Height);


            // Create warp post processor
            this._warpPostProcess = new WarpPostProcess(this._contentManager, this.GraphicsDevice);
            this._warpPostProcess.LoadContent();
        }

        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Tell each of the screens to unload their content.
            foreach (GameScreen screen in this._screens)
                screen.UnloadContent();

            // GP: Clear up resources
            if (this._fullScreenResolveTexture != null)
                this._fullScreenResolveTexture.Dispose();

            // Only the two targets built by hand are disposed here. Textures and curves belong to
            // the content managers.
            if (this._offscreenRenderTarget != null)
                this._offscreenRenderTarget.Dispose();
        }

        
        #region Update and Draw

        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // GP: Timings
            float timeElapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // GP: Previous checks - do not tick if game window in inactive.
            if (this._game.IsActive == false)
                return;

            // Read the keyboard and gamepad.
            this._input.Update(timeElapsed);

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            this._screensToUpdate.Clear();

            // RemoveScreen also drops a screen from this snapshot, so a screen removed mid-pass is
            // not updated afterwards. Screens added mid-pass wait for the next frame.
            foreach (GameScreen screen in this._screens)
                this._screensToUpdate.Add(screen);

            // GP: Assume focus is the game window.
            bool otherScreenHasFocus = !base.Game.IsActive;

            // GP: Assume not covered until an active non-popup screen is found.
            bool coveredByOtherScreen = false;


            // Loop as long as there are screens waiting to be updated.
            while (this._screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = this._screensToUpdate[this._screensToUpdate.Count - 1];

                // The snapshot is consumed from the end, so screens are visited topmost first.
                this._screensToUpdate.RemoveAt(this._screensToUpdate.Count - 1);


                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);


                // Only screens transitioning on or active take input or cover others. Screens
                // transitioning off or hidden still get Update but are skipped here.
                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(this._input, gameTime);

                        // Once the topmost active screen has handled input, every lower screen
                        // sees otherScreenHasFocus as true. Input therefore reaches at most one
                        // screen per frame.
                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (screen.IsPopup == false)
                        coveredByOtherScreen = true;
                }
            }


            // Print debug trace?
            if (this._traceEnabled)
                this.TraceScreens();
        }


        /// <summary>
        /// Prints a list of all the screens, for debugging.
        /// </summary>
        void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in this._screens)
                screenNames.Add(screen.GetType().Name);

            // Names are listed bottom of the stack first.
            System.Diagnostics.Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
        }

        /// <summary>
        /// GP: Shows a popup telling the player that the trial mode is over and
        /// offering to unlock the full game.
        /// </summary>
        public void TrialModeExpiredPopupDisplay(PlayerIndex playerIndex)
        {
            // Only the Purchased event has an effect. Accepting runs an empty handler.
            MessageBoxScreen popup = new MessageBoxScreen("Trial Mode Sites Completed.\nTo demolish all gerbils you\nmust unlock the full game.",
                true, false, false, true, null);

            popup.Accepted += TrialModeExpiredPopupBox_Accepted;
            popup.Purchased += TrialModeExpiredPopupBox_Purchased;

            this.AddScreen(popup, playerIndex);
        }

        void TrialModeExpiredPopupBox_Accepted(object sender, PlayerIndexEventArgs e)
        {
        }

        /// <summary>
        /// Someone has clicked on the request to upgrade the game.
        /// 
        /// If the user has not logged in as a new account then we launch a diferent dialogue
        /// to allow this.
        /// 
        /// Otherwise we launch the direct payment option for the player.
        /// </summary>
        void TrialModeExpiredPopupBox_Purchased(object sender, PlayerIndexEventArgs e)
        {
            bool displayMarketPlace = false;

            // The marketplace is offered only when someone is signed in and that player may buy.
            // In every other case the sign-in explanation is shown instead.
            if (Gamer.SignedInGamers.Count > 0 && MainMenuScreen.CanPlayerBuyGame(e.PlayerIndex))
            {
                displayMarketPlace = true;

                // If the Guide is already open, nothing is shown at all. The flag is already set,
                // so the sign-in message below is skipped too.
                if (!Guide.IsVisible)
                {
                    try
                    {
                        Guide.ShowMarketplace(e.PlayerIndex);
                    }
                    catch
                    {}
                }
            }


            if (!displayMarketPlace)
            {
                MessageBoxScreen mbs = new MessageBoxScreen("To unlock the full game you will now\nbe asked to sign in with an account\nthat allows purchases to be made.");
                mbs.Accepted += ConfirmPlayerSignInMessageBoxAccepted;
                this.AddScreen(mbs, e.PlayerIndex);
            }

        }

        void ConfirmPlayerSignInMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            try
            {
                // Asks for one sign-in pane and allows profiles that are not online-only. Any
                // exception is swallowed, so a failure leaves the player as they were.
                Guide.ShowSignIn(1, false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// GP: Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // GP: Draw the interstitial background.
            this.DrawInterStitial(0xff);

            // Screens draw bottom to top, the reverse of Update, so higher screens paint over
            // lower ones. Hidden screens keep their place on the stack but draw nothing.
            foreach (GameScreen screen in this._screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        /// <summary>
        /// Draws the current mascot centred on screen at its own size. Only the A channel of the
        /// white tint changes, and 0xff draws the image unchanged. Begin and End are called inside,
        /// so callers must not already be inside a SpriteBatch Begin.
        /// </summary>
        void DrawInterStitial(byte alpha)
        {
            Color col = Color.White;
            col.A = alpha;


            this._spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            this._spriteBatch.Draw(this._backgroundFadeTextureCurrent,
                new Vector2(Game1.ScreenX / 2, Game1.ScreenY / 2), null, col,
                0.0f, this._interstitialOrigin, 1.0f, SpriteEffects.None, 0.0f);

            this._spriteBatch.End();
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// GP: Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            // ControllingPlayer and ScreenManager are set before Initialize so the screen can use
            // both there. Before the manager is initialised, the screen is initialised later in
            // the manager's Initialize and its content loads in LoadContent instead. The screen
            // goes on top of the stack, and the same instance added twice appears twice.
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            if (this.isInitialized)
                screen.Initialize();
            screen.IsExiting = false;

            // Add to queue after ensuring we have initialised the content.
            if (this.isInitialized)
            {
                screen.LoadContent();
            }

            this._screens.Add(screen);
        }


        /// <summary>
        /// GP: Removes a screen from the screen manager.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // Content is unloaded before the screen leaves the stack. Removing it from the update
            // snapshot too stops a pass already in progress from reaching it.
            if (this.isInitialized)
            {
                screen.UnloadContent();
            }

            this._screens.Remove(screen);
            this._screensToUpdate.Remove(screen);
        }


        /// <summary>
        /// GP: Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            // Index 0 is the bottom screen and the last entry is the topmost.
            return this._screens.ToArray();
        }


        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            // The int is cast to a byte, so only its low eight bits are kept: 256 draws fully
            // transparent and 300 draws as 44. This method also calls Begin and End itself.
            this._spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            this._spriteBatch.Draw(this.blankTexture,
                             new Rectangle(0, 0, Game1.ScreenX, Game1.ScreenY),
                             new Color((byte)0, (byte)0, (byte)0, (byte)alpha));

            this._spriteBatch.End();
        }

        /// <summary>
        /// Helper draws an interstitial sprite, used for fading
        /// screens in and in combination with the above for background.
        /// </summary>
        public void FadeBackBufferToInterstitial(int alpha)
        {
            // The same byte cast applies here: -1 becomes 255, fully opaque.
            this.DrawInterStitial((byte)alpha);
        }

        /// <summary>
        /// Helper allows us to use a non-current index as the fade in and out background
        /// </summary>
        public void SetNewRandomBackgroundFadeTexture()
        {
            // Must run after LoadContent has filled the mascot list.
            this._backgroundFadeTextureCurrent = this._backgroundFadeTextures.GetRandomEntry();
        }

        #endregion
    }
}
