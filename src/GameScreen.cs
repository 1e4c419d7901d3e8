using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using FarseerGames.FarseerPhysics;

using GP.Helpers;


namespace GP
{
    //---------------------------------------------------------------------------
    // GameScreen
    //---------------------------------------------------------------------------
    public abstract class GameScreen : IDisposable
    {
  
   
//--------------------------------------
// Variables
//--------------------------------------
        
        public List<Bomb> Bombs { get { return _bombs; } }
    

        protected List<Bomb> _bombs = new List<Bomb>();
        protected ActorList _actors = new ActorList();
        protected ActorList _actorsForeground = new ActorList();

        protected LineBrush _ropeLineBrush = new LineBrush(7, Color.Brown);
        protected CircleBrush _ropeCircleBrush = new CircleBrush(7, Color.Brown, Color.Brown);

        private NetworkSession networkSession;






        /// <summary>
        /// These cursor properties return zero vectors until LoadContent has created the cursor.
        /// </summary>
        public Vector2 CursorPositionWorldCoords
        {
            get
            {
                if (_cursor != null)
                    return _cursor.PositionWorld;
                else
                    return Vector2.Zero;    
            }
        }

        public Vector2 CursorThumbstickMovementBasic
        {
            get
            {
                if (_cursor != null)
                    return _cursor.ThumbstickMovementBasic;
                else
                    return Vector2.Zero;
            }
        }        
        
        public Vector2 CursorThumbstickMovementPowerCurved
        {
            get
            {
                if (_cursor != null)
                    return _cursor.ThumbstickMovementPowerCurved;
                else
                    return Vector2.Zero;
            }
        }

        protected Cursor _cursor;
        protected Video _video;
        protected VideoPlayer _videoplayer;
        protected Texture2D _videoBorderTexture;


        TimeSpan _transitionOffTime = TimeSpan.Zero;
        TimeSpan _transitionOnTime = TimeSpan.Zero;
        float _transitionPosition = 1;
        

        
        protected EasyStorage.SharedSaveDevice _sharedSaveDevice;
        protected bool _debugViewEnabled = false;
        protected bool firstRun = true;
        private bool _isExiting;
        private bool _otherScreenHasFocus;

        private FarseerGames.FarseerPhysics.PhysicsSimulator _physicsSimulator;
        private PhysicsSimulatorView _physicsSimulatorView;

        private ScreenState _screenState = ScreenState.TransitionOn;

        
        //the lower number of the 2, but those letters greater than this number, will be shaded on the right hand side

        protected int _lettersToShadeOnLeft = 0;

        // offset for all letters.

        protected float _letterHorizontalOffset = 0f;


        protected Camera _camera;
        protected float _waterLevel;
        protected bool _slowMotion;
        protected float _slowMotionAmount;
        


        //--------------------------------------
        // Properties
        //--------------------------------------
        public FarseerGames.FarseerPhysics.PhysicsSimulator PhysicsSimulator
        {
            get { return _physicsSimulator; }
            set { _physicsSimulator = value; }
        }

        public PhysicsSimulatorView PhysicsSimulatorView
        {
            get { return _physicsSimulatorView; }
            set { _physicsSimulatorView = value; }
        }

        public bool DebugViewEnabled
        {
            get { return _debugViewEnabled; }
            set { _debugViewEnabled = value; }
        }        
        
        public Camera Camera
        {
            get { return _camera; }
        }

        public float WaterLevel
        {
            get { return _waterLevel; }
        }


        #region PopUpSupport
        private bool isPopup = false;
         /// <summary>
        /// Normally when one screen is brought up over the top of another,
        /// the first screen will transition off to make room for the new
        /// one. This property indicates whether the screen is only a small
        /// popup, in which case screens underneath it do not need to bother
        /// transitioning off.
        /// </summary>
        public bool IsPopup
        {
            get { return isPopup; }
            protected set { isPopup = value; }
        }
        #endregion


        TimeSpan transitionOnTime = TimeSpan.Zero;
        TimeSpan transitionOffTime = TimeSpan.Zero;
        float transitionPosition = 1;

        /// <summary>
        /// Indicates how long the screen takes to
        /// transition on when it is activated.
        /// </summary>
        public TimeSpan TransitionOnTime
        {
            get { return transitionOnTime; }
            protected set { transitionOnTime = value; }
        }

        /// <summary>
        /// Indicates how long the screen takes to
        /// transition off when it is deactivated.
        /// </summary>
        public TimeSpan TransitionOffTime
        {
            get { return transitionOffTime; }
            protected set { transitionOffTime = value; }
        }

        /// <summary>
        /// Gets the current position of the screen transition, ranging
        /// from zero (fully active, no transition) to one (transitioned
        /// fully off to nothing).
        /// </summary>
        public float TransitionPosition
        {
            get { return transitionPosition; }
            protected set { transitionPosition = value; }
        }

        /// <summary>
        /// Gets the current alpha of the screen transition, ranging
        /// from 1 (fully active, no transition) to 0 (transitioned
        /// fully off to nothing).
        /// </summary>
        public float TransitionPositionInverse
        {
            get { return 1 - transitionPosition; }
        }

        /// <summary>
        /// Transition position inverse ranged to 0->255
        /// </summary>
        public byte TransitionAlpha
        {
            // Converts the transition position to a byte alpha; a position of 0.25 gives 255 -
            // 63.75, cast down to 191.
            get { return (byte)(255 - (TransitionPosition) * 255.0f); }
        }

        private ScreenState screenState = ScreenState.TransitionOn;
        /// <summary>
        /// Gets the current screen transition state.
        /// </summary>
        public ScreenState ScreenState
        {
            get { return screenState; }
            protected set { screenState = value; }
        }

        private bool isExiting = false;
       /// <summary>
       /// Normally when one screen is brought up over the top of another,
       /// the first screen will transition off to make room for the new
       /// one. First is this transitionoff has occural should we actally remove the copy
       /// of gameplayscreen from the screen       
       /// </summary>
        public bool IsExiting
        {
            get { return isExiting; }
            protected internal set { isExiting = value; }
        }

        /// <summary>
        /// Checks whether this screen is active and can respond to user input.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus &&
                    (screenState == ScreenState.TransitionOn ||
                     screenState == ScreenState.Active);
            }
        }

        private bool otherScreenHasFocus;
        protected ScreenManager _screenManager;
        private PlayerIndex? _controllingPlayer;
        


        /// <summary>
        /// Gets the manager that this screen belongs to.
        /// </summary>
        public ScreenManager ScreenManager
        {
            get { return _screenManager; }
            set { _screenManager = value; }
        }


        /// <summary>
        /// Gets the index of the player who is currently controlling this screen,
        /// or null if it is accepting input from any player. This is used to lock
        /// the game to a specific player profile. The main menu responds to input
        /// from any connected gamepad, but whichever player makes a selection from
        /// this menu is given control over all subsequent screens, so other gamepads
        /// are inactive until the controlling player returns to the main menu.
        /// </summary>
        public PlayerIndex? ControllingPlayer
        {
            get { return _controllingPlayer; }
            set
            {
                _controllingPlayer = value;

                // Inform the screen manager the controlling player for the game, so the same
                // player can pause the game later.
                if (value .HasValue && _screenManager != null)
                {
                    // Only a real player index is passed on, so setting null keeps the last player
                    // the manager saw.
                    _screenManager.ControllingPlayerLastSeen = value;

                }
                 
            }
        }

        //--------------------------------------
        // GameScreen Construction
        //--------------------------------------
        protected GameScreen()
        {
          // The world is created with zero gravity; any gravity has to be set on the simulator
          // after construction.
          _physicsSimulator = new FarseerGames.FarseerPhysics.PhysicsSimulator(new Vector2(0, 0));
          _physicsSimulatorView = new PhysicsSimulatorView(_physicsSimulator);

        }

        //--------------------------------------
        // GameScreen Methods
        //--------------------------------------
        public virtual void Initialize() 
        {
          
            _camera = (Camera)Game1.GameServices.GetService(typeof(Camera));
            _sharedSaveDevice = (Game1.GameServices.GetService(typeof(EasyStorage.SharedSaveDevice)) as EasyStorage.SharedSaveDevice);
            

        }

        public virtual void LoadContent() 
        {
            // The cursor starts centred horizontally and 100 units below the vertical centre of
            // the screen.
            _cursor = new Cursor(Game1.ScreenX / 2, Game1.ScreenY / 2 + 100, this,this.ScreenManager);
            // LoadContent reads ScreenManager, so the manager must be assigned before this runs.
            _cursor.Load(ScreenManager.ContentManager.Load<Texture2D>("Content/Textures/HUD/CursorB"));
            _ropeLineBrush.Load(ScreenManager.GraphicsDevice);
            _ropeCircleBrush.Load(ScreenManager.GraphicsDevice);
            _physicsSimulatorView.LoadContent(ScreenManager.GraphicsDevice, ScreenManager.ContentManager);
        }

        public void AddActor(Actor actor)
        {
            if (actor != null)
                _actors.Add(actor);
        }
      
        public void CreateLetterBlocks(string message, Curve curve )
        {
            CreateLetterBlocks(message, Vector2.One, curve, 1f, CollisionCategory.All, Color.LightGray, Color.White, Dashboard.LetterBottomLeft, Color.White, Dashboard.LetterBottomLeft);

        }

        public void CreateLetterBlocks(string message, Vector2 letterScale, Curve curve, float massOverride,  CollisionCategory collisionCategory,  Color colorBorder, Color colorTopLeft, Color colorBottomLeft, Color colorTopRight, Color colorBottomRight)
        {
            
            //figure out width and print out letters
            SpriteFont font = ScreenManager.SpriteFonts.MenuSpriteFontLargeWhite;
            float extraSpaceBetweenLetters = 18 * letterScale.X;
            const float fromBottom = 200f;
            int numberOfLetters =  message.Length;


            // The total width counts the 18-unit spacing once per letter, while the loop below
            // advances by 20 per letter, so the block row and this centring estimate differ
            // slightly.
            float totalWidth = font.MeasureString(message).X * letterScale.X + ((numberOfLetters) * extraSpaceBetweenLetters);

           
           //-90 cause the last line is too wide..any wider and the screen it too wide for ipod..the result is that the letter seem to sit off track a bit/unreadable, so this is a hack make the last line sit more on the right..
           float currentLeft = ((Game1.ScreenX - totalWidth) / 2f) - 90 + _letterHorizontalOffset;

            
           float currentTop = 0;
           Vector2 letterPreviousSize = Vector2.Zero;

            for (int i = 0; i < message.Length; i++)
            {
                char c = message[i];
                Vector2 letterSize = font.MeasureString(c.ToString()) * letterScale;

                // Advances from the previous letter's centre to this one's by two half widths plus
                // a 20-unit gap scaled by the letter scale; the first letter only moves by its own
                // half width and the gap.
                currentLeft = currentLeft + (letterSize.X / 2) + (letterPreviousSize.X / 2) + 20 * letterScale.X  ;

                if (curve != null)
                {
                    // Letters are spread evenly over the curve from 0 to 1; for a five-letter
                    // message the inputs are 0, 0.25, 0.5, 0.75 and 1. A one-letter message
                    // takes 0.
                    float percent = numberOfLetters > 1 ? (float)i / (numberOfLetters - 1) : 0f;
                    // Tops are negative, so letters start above the screen and fall; the curve
                    // value is scaled by 70 and lifted by a further 200.
                    currentTop = -fromBottom - curve.Evaluate(percent) * 70f;
                }
                else
                    currentTop = -fromBottom - RandomHelper.NextInt(0, 100);

               


                Color topLeft, bottomLeft;
              

                // Zero shades across the whole message as a gradient from the left colours to the
                // right colours; a positive value instead gives letters below that index the left
                // colours and the rest the right colours.
                if (_lettersToShadeOnLeft == 0)
                {
                    // Dividing by the letter count rather than count minus one means the last
                    // letter never reaches the right-hand colour exactly.
                    float interval = (float)i / numberOfLetters;

                    topLeft = DrawingHelper.GetColorGradiant(colorTopLeft, colorTopRight, interval);
                    bottomLeft = DrawingHelper.GetColorGradiant(colorBottomLeft, colorBottomRight, interval);
                }
                else if (i < _lettersToShadeOnLeft)
                {
                    topLeft = colorTopLeft;
                    bottomLeft = colorBottomLeft;
                }
                else
                {
                    topLeft = colorTopRight;
                    bottomLeft = colorBottomRight;
                }
                
                
                
                // Spaces only advance the layout; no block is made for them, but their width still
                // counts toward the spacing of the next letter.
                if (c != ' ')
                {
                    // Each letter block is 16 units wider than the glyph and gets a random height
                    // of 105 to 114 units before the vertical scale, so the letters sit unevenly.
                    Block block = new Block("Letter", currentLeft, currentTop , letterSize.X + 16f * letterScale.X, RandomHelper.NextInt(105, 115) * letterScale.Y, BlockStyle.Rectangle, Material.Steel, massOverride, 0, 0, topLeft, colorBorder, false, true, false, BlockPersonality.Letter, c, this.PhysicsSimulator, this, this.ScreenManager, collisionCategory, bottomLeft);
                    block.Load(null);
                    // The body is pointed back at its block so collision code can find the owning
                    // actor from the body.
                    block.Body.ActorOwningThisBody = block;
                    this._actors.Add(block);

                }

                letterPreviousSize = letterSize;    

            }
        }

      

        public Color GetRandomGerbilColor()
        {
            // NextInt(0, 4) is expected to yield 0 to 3; the final branch only covers any other
            // value.
            int seed = RandomHelper.NextInt(0, 4);

            if (seed == 0 )
                return new Color((byte)109, (byte)187, (byte)75, (byte)180);
            if (seed == 1)
                return new Color((byte)103, (byte)255, (byte)219, (byte)180);
            if (seed == 2)
                return new Color((byte)224, (byte)224, (byte)224, (byte)180);
            if (seed == 3)
                return new Color((byte)222, (byte)174, (byte)12, (byte)180);
            else
                return new Color((byte)151, (byte)165, (byte)88, (byte)180);


        }
             

        /// <summary>
        /// Dispose runs first, releasing the video player, and then the physics world is cleared of
        /// everything the screen added.
        /// </summary>
        public virtual void UnloadContent() 
        {
            // Dispose and the Clear after it are called here, not by the manager, so a subclass
            // that overrides this should call the base method.
            this.Dispose();
            _physicsSimulator.Clear();
        }

       
        public virtual void Dispose()
        {
            if (_videoplayer != null)
                _videoplayer.Dispose();
        }
        
        
        
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Stored so IsActive can report that another screen has input focus.
            this.otherScreenHasFocus = otherScreenHasFocus;



            // Exiting overrides being covered: the screen always fades off and removes itself
            // rather than just hiding.
            if (isExiting)
            {
                // If the screen is going away to die, it
                // should transition off.
                this.screenState = ScreenState.TransitionOff;

                // UpdateTransition returns false once the position reaches 1, so removal happens
                // on the frame the fade-off completes; with a zero TransitionOffTime that is the
                // very next Update.
                if (!UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // When the transition finishes,
                    // remove the screen.
                     this.ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // If the screen is covered by another, it should transition off.
                if (UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // Still busy transitioning.
                    screenState = ScreenState.TransitionOff;
                }
                else
                {
                    // Transition finished!
                    screenState = ScreenState.Hidden;
                }
            }
            else
            {
                // Otherwise the screen should transition on and become active.
                if (UpdateTransition(gameTime, transitionOnTime, -1))
                {
                    // Still busy transitioning.
                    screenState = ScreenState.TransitionOn;
                }
                else
                {
                    // Transition finished!
                    screenState = ScreenState.Active;
                }
            }


            // Physics only steps while this screen is uncovered, not hidden and the manager is not
            // paused, so a covered or paused screen keeps its bodies frozen where they were.
            if (!coveredByOtherScreen && !_screenManager.IsGamePaused && screenState != ScreenState.Hidden)
            {

                // ElapsedGameTime.Milliseconds is only the millisecond component of the elapsed
                // span, converted to seconds here; a 16 ms frame steps the world by 0.016 s.
                PhysicsSimulator.Update(gameTime.ElapsedGameTime.Milliseconds * .001f);

            }
                
        }


        /// <summary>
        /// Moves transitionPosition toward 0 (direction -1, fading on) or 1 (direction +1, fading
        /// off) by elapsed time over the duration, and returns true while the end has not been
        /// reached.
        /// </summary>
        private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            // How much should we move by?
            float transitionDelta;

            // A zero duration moves the position a full step in one frame, which also avoids
            // dividing by a zero TotalMilliseconds.
            if (time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            // Update the transition position.
            transitionPosition += transitionDelta * direction;

            // Did we reach the end of the transition?
            if (((direction < 0) && (transitionPosition <= 0)) ||
                ((direction > 0) && (transitionPosition >= 1)))
            {
                // Overshoot is clamped so the position stays within 0..1; e.g. 0.95 plus a delta
                // of 0.1 becomes 1.05 and is clamped back to 1.
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }
            // Otherwise we are still busy transitioning.
            return true;
        }
               
        
        public virtual void HandleInput(InputState input, GameTime gameTime)
        {
            PlayerIndex? player = ControllingPlayer;

            // Input goes to the player only when a controlling player is set; with no player and
            // no network session, input is ignored.
            if (player.HasValue)
            {

                HandlePlayerInput(input, ControllingPlayer.Value, gameTime);
            }
            else if (networkSession != null)
            {
                // Networked play is not supported in any current build.
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    // Any local network gamer ends the loop with an exception, so a session with
                    // local gamers is not handled.
                    throw new Exception("not expecting this");
                }
            }
        }

        protected virtual bool HandlePlayerInput(InputState input, PlayerIndex playerIndex, GameTime gameTime)
        {
         
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            GamePadState gamePadState = input.CurrentGamePadStates[(int)playerIndex];

            // The game pauses either if the user presses the pause button, or if
            // they unplug the active gamepad. This requires us to keep track of
            // whether a gamepad was ever plugged in, because we don't want to pause
            // on PC if they are playing with a keyboard and have no gamepad at all!
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[(int)playerIndex];

            string message;

            // IsPauseGame overwrites playerIndex with the pad that asked to pause, and that index
            // is then given to the pause menu.
            if (input.IsPauseGame(playerIndex, out playerIndex) || gamePadDisconnected)
            {
                message = "Paused";
                // Gameplay screens show the level title on the pause menu instead of the plain
                // "Paused" text.
                if (this is GameplayScreen)
                {
                    GameplayScreen currentGame = this as GameplayScreen;
                    if (currentGame != null)
                        message = currentGame.CurrentLevelTitle;
                }

                this.ScreenManager.AddScreen(new PauseMenuScreen(networkSession, message), playerIndex);
                // Returning false tells derived screens that the pause menu was opened and the
                // rest of this frame's input should be skipped; the cursor is also left unmoved.
                return false;
            }
           
            _cursor.UpdateFromPlayerInput(input, playerIndex, dt);

                   

            return true;
        }
               
      
        public virtual void Draw(GameTime gameTime)
        {
             // The sprite batch uses the camera matrix, so the debug view is drawn in world
             // coordinates, following the camera.
             ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, _camera.CameraMatrix);

                if (DebugViewEnabled)
                {
                    PhysicsSimulatorView.Draw(ScreenManager.SpriteBatch);
                }



            ScreenManager.SpriteBatch.End();


        }      

     
      
       
        public void ExitScreen()
        {
            // Checks the public property, which reads the same field that Update's fade-off timing
            // uses.
            if (TransitionOffTime == TimeSpan.Zero)
            {
                // If the screen has a zero transition time, remove it immediately.
                ScreenManager.RemoveScreen(this);
            }
            else
            {
                // Otherwise flag that it should transition off and then exit.
                isExiting = true;
            }
        }


    }
}
