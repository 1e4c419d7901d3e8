using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

using EasyStorage;
using ProjectMercury;

using GP.Audio;

namespace GP
{
    //Game
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Variables

        /// Screen handling management object.

        GraphicsDeviceManager _graphics;
        ScreenManager _screenManager;
        SharedSaveDevice _sharedSaveDevice;

        //global referances
        static GraphicsDevice _graphicsDevice;
        static int _screenX;
        static int _screenY;
        static string _levelFilename;
        /// <summary>
        /// Only the argument count is kept, not the arguments themselves.
        /// </summary>
        static int _argsCount; 
        /// <summary>
        /// This is a static copy of Services, set at the end of the constructor; code that reads
        /// Game1.GameServices earlier gets null.
        /// </summary>
        static GameServiceContainer _gameServices;

        #endregion

        #region Properties

        //contains the output screen for drawing
        public static GraphicsDevice GraphicsDevice
        {
            get { return (_graphicsDevice); }
        }

        public static int ScreenX
        {
            get { return (_screenX); }
        }

        public static int ScreenY
        {
            get { return (_screenY); }
        }

        public static string LevelFilename
        {
            get { return (_levelFilename); }
        }

        public static int ArgsCount
        {
            get { return (_argsCount); }
        }

        public static GameServiceContainer GameServices
        {
            get { return (_gameServices); }
        }

        #endregion

        #region Init

        /// The main game constructor.       
        public Game1(string filename, int argsCount)
        {
            //contains .xnb
            Content.RootDirectory = "Content";

            //setup graphics card
            SetupGraphicsCard();

            //Create a camera
            Components.Add(new Camera(this));

            //add filename 
            _levelFilename = filename;
            // These are stored statically so the rest of the game can read them through Game1
            // without an instance.
            _argsCount = argsCount;

            
            //screen manager all screens
            _screenManager = new ScreenManager(this);
            Components.Add(_screenManager);

            //live gamer will be required
            Components.Add(new GamerServicesComponent(this));

            //setup the file save device and events
            _sharedSaveDevice = new SharedSaveDevice("GerbilPhysicsAdvanced");
            Components.Add(_sharedSaveDevice);
            // Registering the device as a service lets LevelRepository.Initialize find it through
            // GameServices.
            SetupSaveDevice();
            

            //audiocomponent plays audio according to levels or screens
            Components.Add(new AudioManager(this));

            //fire particle effects
            EffectsManager mgrFire = new EffectsManager(this, true);
            Components.Add(mgrFire);
            // Both effect components are added but start hidden; other code decides when they
            // draw.
            mgrFire.Visible = false;

            //bloom manager will draw our postprocessed graphics
            BloomComponent bloom = new BloomComponent(this);
            Components.Add(bloom);

            bloom.Visible = false;

            //draw surface effects manager
            IEffectsManager mgrSurface = new EffectsManager(this, false);
            Components.Add(mgrSurface);

            //make available to other components
            _gameServices = Services;
        }

        void SetupGraphicsCard()
        {
            //Setup the graphics card
            _graphics = new GraphicsDeviceManager(this);

            //temps
            _graphics.PreferredBackBufferWidth = 1280;
            _graphics.PreferredBackBufferHeight = 720;

            //pixel shader 2.0 is required
            _graphics.MinimumPixelShaderProfile = ShaderProfile.PS_2_0;

            //also make available to other parts of the game
            _screenX = _graphics.PreferredBackBufferWidth;
            _screenY = _graphics.PreferredBackBufferHeight;

            //try this
            _graphics.SynchronizeWithVerticalRetrace = true;

            //fixed time step
            IsFixedTimeStep = true;
        }

        void SetupSaveDevice()
        {
            Services.AddService(typeof(SharedSaveDevice), _sharedSaveDevice);
        }

        #endregion

        #region Overrides

        /// Initializes the graphics screen and the base class.        
        protected override void Initialize()
        {
            // The base call runs Initialize on every component first, so the screen manager is
            // ready before screens are added.
            base.Initialize();

            //backgroundscreen is always available, decorates main menu, and levels
            _screenManager.AddScreen(new BackgroundScreen(), null);

            //initial screen to start the game
            _screenManager.AddScreen(new PressStartMenuScreen(), null);
        }

        protected override void LoadContent()
        {
            //make available for other objects
            _graphicsDevice = _screenManager.GraphicsDevice;
            
            base.LoadContent();
        }


        /// This is called when the game should draw itself.        
        protected override void Draw(GameTime gameTime)
        {
            //just clear the screen first
            _graphics.GraphicsDevice.Clear(Dashboard.SkyColor);

            //then the components can decide what to draw if needed
            base.Draw(gameTime);
        }

        #endregion
    }
}
