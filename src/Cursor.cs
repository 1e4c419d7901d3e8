using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics.Factories;
using System.Media;
using GP;

namespace GP
{
    /// <summary>
    /// Player-steered cursor, moved by left stick or mouse and mirrored into a static Farseer body
    /// each update.
    /// </summary>
    public class Cursor : Actor
    {
        /// <summary>
        /// Cursor-mode exponent: a half-tilted stick (0.5) yields about 0.1 of full speed, for fine
        /// control near the centre.
        /// </summary>
        private const float exponentialCurve = 3.3f;

        /// <summary>
        /// Seconds the stick must stay near full tilt before the speed boost turns on; reset to
        /// this same value elsewhere.
        /// </summary>
        private float _extremesOfMovementTimer = 0.18f;

        private bool _enableDiagnostics;
        private bool _isDrawn;
        private bool _isMoveable;

        private Vector2 _thumbstickMovementBasic;
        private Vector2 _thumbstickMovementPowerCurved;        
        private bool _speedBoost;

        private GameplayScreen _gameplayScreen;
        private Camera _camera;    
   
        #region Public properties

        public bool EnableDiagnostics
        {
            get { return _enableDiagnostics; }
            set { _enableDiagnostics = value; }
        }

        public bool IsDrawn
        {
            get { return _isDrawn; }
            set { _isDrawn = value; }
        }

        public bool IsMoveable
        {
            get { return _isMoveable; }
            set { _isMoveable = value; }
        }

        //takes Cursor position and converts it to world positon        
        public Vector2 PositionWorld
        {
            get { return ToWorldPosition(this.Position); }
        }
       
        //for diagnostics
        public Vector2 ThumbstickMovementBasic
        {
            get { return _thumbstickMovementBasic; }
        }

        //for diagnostics
        public Vector2 ThumbstickMovementPowerCurved
        {
            get { return _thumbstickMovementPowerCurved; }
        }

        #endregion

        #region Constructors

        public Cursor(float x, float y, GameScreen gameScreen, ScreenManager screenManager)
            : base(x, y, null, gameScreen, screenManager) 
        {
            _supportsDrawing = true;
            _isDrawn = true;
            _isMoveable = true; 
            _isFailureBlock = false;
            _screenManager = screenManager;
            if (_gameScreen is GameplayScreen)
            { 
                _gameplayScreen = (GameplayScreen)_gameScreen;               
            }
            else
            {
                _gameplayScreen = null;
            }
        }

        #endregion

        #region Public methods
         
        /// <summary>
        /// Does what it says on the tin
        /// </summary>
        public void SetPositionToScreenCentre()
        {
            // Centre horizontally but 100 pixels below the vertical centre.
            _position = new Vector2(Game1.ScreenX / 2, Game1.ScreenY / 2 + 100);
        }

        public void SetPosition(Vector2 pos)
        {
            _position = pos;
        }

        public override void OnHitByBombStrongly()
        {
            return;
        }

        public override void Draw(float elapsedTime, SpriteBatch spriteBatch, SpriteFont spriteFont, byte drawAlpha)
        {
            if (_isDrawn == true)
            {
                // Diagnostics below still draw when the cursor itself is hidden.
                base.Draw(elapsedTime, spriteBatch, spriteFont, drawAlpha);
            }

            #region Diagnostic information

            if (_enableDiagnostics == true)
            {
                //one line above 'current position'
                Vector2 textPosition = new Vector2(_position.X + 10, _position.Y - 10);
                //one pixel right down(so we can SHADOW the text)
                Vector2 shadowPosition = new Vector2(textPosition.X + 1, textPosition.Y + 1);

                //position on screen is..
                string s = string.Format("Screen({0},{1})", (int)_position.X, (int)_position.Y);
                spriteBatch.DrawString(spriteFont, s, shadowPosition, Color.Black);
                spriteBatch.DrawString(spriteFont, s, textPosition, Color.White);

                //position in world is..
                textPosition.Y -= 20;
                shadowPosition.Y -= 20;
                s = string.Format("World({0},{1})", (int)PositionWorld.X, (int)PositionWorld.Y);
                spriteBatch.DrawString(spriteFont, s, shadowPosition, Color.Black);
                spriteBatch.DrawString(spriteFont, s, textPosition, Color.White);                

                //zoom function is..
                textPosition.Y -= 20;
                shadowPosition.Y -= 20;
                // Needs Load to have run first, since _camera is fetched there.
                s = string.Format("Camera Zoom {0}", _camera.Zoom);                
                spriteBatch.DrawString(spriteFont, s, shadowPosition, Color.Black);
                spriteBatch.DrawString(spriteFont, s, textPosition, Color.White);

                //stick1 is..
                textPosition.Y -= 20;
                shadowPosition.Y -= 20;
                s = string.Format("Thumbstick basic: {0}", this._thumbstickMovementBasic);
                spriteBatch.DrawString(spriteFont, s, shadowPosition, Color.Black);
                spriteBatch.DrawString(spriteFont, s, textPosition, Color.White);

                //stick2 is
                textPosition.Y -= 20;
                shadowPosition.Y -= 20;
                s = string.Format("Thumbstick curved: {0}", this._thumbstickMovementPowerCurved);
                spriteBatch.DrawString(spriteFont, s, shadowPosition, Color.Black);
                spriteBatch.DrawString(spriteFont, s, textPosition, Color.White);

                //boost is           
                textPosition.Y -= 20;
                shadowPosition.Y -= 20;
                s = string.Format("Speed boost: {0}", this._speedBoost);
                spriteBatch.DrawString(spriteFont, s, shadowPosition, Color.Black);
                spriteBatch.DrawString(spriteFont, s, textPosition, Color.White);

                // Mode line only exists on gameplay screens; other screens have no cursor mode.
                if (_gameplayScreen != null)
                {
                    Color modeColor;
                    switch (this._gameplayScreen.CursorMode)
                    {
                        case CursorMode.Cursor: modeColor = Color.Green; break;
                        case CursorMode.Rope: modeColor = Color.Blue; break;
                        case CursorMode.Slingshot: modeColor = Color.Red; break;
                        default: modeColor = Color.Yellow; break;
                    }
                    
                    textPosition.Y -= 20;
                    shadowPosition.Y -= 20;
                    s = string.Format("Mode: {0}", this._gameplayScreen.CursorMode);
                    spriteBatch.DrawString(spriteFont, s, shadowPosition, Color.Black);
                    spriteBatch.DrawString(spriteFont, s, textPosition, modeColor);
                }
            }

            #endregion
        }

        #endregion
       
        #region Private Methods

        public void Load(Texture2D texture)
        {
            // Body is created here, not in the constructor, so UpdateFromPlayerInput and
            // UpdateFromDirectInput must not run before Load.
            base.Load(texture, new Vector2(3.0f, 0));
            _body = BodyFactory.Instance.CreateRectangleBody(1, 1, 1);
            _body.Position = _position;
            _body.IsStatic = true;
            _camera = (Camera)Game1.GameServices.GetService(typeof(Camera));
        }

        /// <summary>
        /// Signed power keeps direction: -0.5 maps to about -0.1.
        /// </summary>
        private float PowerCurve(float value)
        {
            return (float)(Math.Pow(Math.Abs(value), exponentialCurve) * Math.Sign(value));
        }

        public void UpdateFromPlayerInput(InputState input, PlayerIndex playerIndex, float elapsedTime)
        {            
            KeyboardState keyboardState = input.CurrentKeyboardStates[(int)playerIndex];
            GamePadState gamePadState = input.CurrentGamePadStates[(int)playerIndex];

            _thumbstickMovementBasic = GetBasicThumbstickMovement(gamePadState);           
            float moveStep = 0.0f;

            // Non-gameplay screens fall back to plain cursor behaviour.
            CursorMode cursorMode = CursorMode.Cursor;            
            if (this._gameplayScreen != null)
            {
                cursorMode = this._gameplayScreen.CursorMode;
            }
            //modulate the 'aim power' based on cursor mode            
            float powerCurve = _thumbstickMovementBasic.Length();
            switch (cursorMode)
            {
                case CursorMode.Cursor: moveStep = 4.2f;
                    // Length is never negative, so Sign only guards the zero case; scaling the
                    // stick vector by length^3.3 gives a full tilt of 1 the speed 1 and 0.5 about
                    // 0.05.
                    powerCurve = (float)(Math.Pow(Math.Abs(powerCurve), exponentialCurve) * Math.Sign(powerCurve));
                    _thumbstickMovementPowerCurved = _thumbstickMovementBasic * powerCurve;
                    break;
                case CursorMode.Rope: moveStep = 3.5f;
                    // Rope uses a softer square curve: 0.5 tilt gives 0.25 length times 0.5, about
                    // 0.125.
                    powerCurve = (float)(Math.Pow(Math.Abs(powerCurve), 2.0f) * Math.Sign(powerCurve));
                    _thumbstickMovementPowerCurved = _thumbstickMovementBasic * powerCurve;
                    break;
                case CursorMode.Slingshot: moveStep = 4.2f;
                    // Slingshot is nearly linear, 0.5 tilt gives about 0.22 overall.
                    powerCurve = (float)(Math.Pow(Math.Abs(powerCurve), 1.2f));
                    _thumbstickMovementPowerCurved = _thumbstickMovementBasic * powerCurve;
                    break;
                // Unknown modes freeze the cursor and report zero curved movement.
                default: moveStep = 0.0f;
                    powerCurve = 0.0f;
                    _thumbstickMovementPowerCurved = Vector2.Zero;
                    break;
            }

            float boost = 0.0f;
            //speedboost applies to some modes only...
            if (cursorMode == CursorMode.Cursor)
            {  
                // Boost reads the curved value just set above, so it must follow the switch.
                boost = GetBoost(elapsedTime);
            }

            //if the cursor is inactive (say, reached target and nothing is moving) stop it controlling the position of the anchor
            if (this._isMoveable == true)
            {
                // Full tilt in cursor mode moves 4.2 pixels per update, or 9.6 with the biggest
                // boost; movement is per frame, not scaled by elapsed time.
                _position += _thumbstickMovementPowerCurved * (moveStep + boost);  

                //MOUSE SUPPORT
                if (this._screenManager.UseMouse == true)
                {
                    MouseState mouseState = Mouse.GetState();
                    // With the mouse enabled its position overrides the stick movement just
                    // applied.
                    this._position = new Vector2(mouseState.X, mouseState.Y); 
                }
            }

            // Clamp and body sync run even when the cursor is not moveable.
            ClampAndWriteToFarseer();
        }        

        private void ClampAndWriteToFarseer()
        {
            //CLAMPING (basically none, just some bounding for a max screenarea possible)
            _position = Vector2.Clamp(_position, Dashboard.CursorTopLeftClamp, Dashboard.CursorBottomRightClamp);

            //update farseer (ESSENTIAL! NEVER IGNORE)
            _body.Position = Position;
        }

        //ALTERNATIVE POSITION FOR CURSOR (work with a shifter)
        //note: camera zoom notwithstanding, we can work with the world position of the gerbil
        public void UpdateFromDirectInput(Vector2 desiredWorldPosition)
        {
            _position = desiredWorldPosition;
            ClampAndWriteToFarseer();
        }

        /// <summary>
        /// Reads raw information and converts it into usable movement speed.
        /// </summary>
        private Vector2 GetBasicThumbstickMovement(GamePadState gamePadState)
        {           
            //STICK TILT GENTLE NORMALISATION    
            Vector2 movement = gamePadState.ThumbSticks.Left;
            //controller stick is up (-1) when tilted up... So this flips it for us
            movement.Y *= -1;
            
            //IMPORTANT: if user moves stick-to-corner we have amplifying risk (y=~0.99 and x=~0.99) so lets normalise it to
            //every position has vector 1 but direction is maintained         
            float thumbVectorLength = movement.Length();
            if (thumbVectorLength > 1.0f)  
            { 
                // Corner tilts can exceed length 1 (0.99,0.99 is about 1.4); normalising keeps
                // every direction at top speed 1.
                movement.Normalize();
            }           
            //GAMEPAD: otherwise stick volume at rest doesn't reach 0 position... so here is some fuzzy logic to clamp it
            else if (thumbVectorLength > 0.97f)
            {
                // Near-full tilts (0.97 to 1) snap to exactly 1 so the boost threshold of 0.98 can
                // be reached.
                movement *= 1.1f;
                movement.Normalize();
            }
            
            return movement;
        }

        
        /// <summary>
        /// we are allowing the player to trigger a speed boost by keeping the stick at the extremities for
        /// a duration of time (featured in Mega Man, and they had a visual signal to tell us
        /// when the BOOST was enabled (the megaman did a dance/pose move)
        /// </summary>
        private float GetBoost(float elapsedTime)
        {
            float boost = 0;            
            float powerLevel = _thumbstickMovementPowerCurved.Length(); 
               
            if(powerLevel > 0.95f)
            {                   
                //std: decrease from 0.18 seconds
                _extremesOfMovementTimer -= elapsedTime;
                if (_extremesOfMovementTimer < 0)
                {
                    _speedBoost = true;
                    // Timer is rearmed but the boost stays on until the stick drops to 0.95 or
                    // below.
                    _extremesOfMovementTimer = 0.18f;
                 }
            }
            else
            {                
                // Any drop below the threshold cancels the boost and restarts the wait.
                _speedBoost = false;
                _extremesOfMovementTimer = 0.18f;               
            }

            //note 2.7 comes from % difference between 0.18 seconds and 0.22 seconds (as per Mega-Man)
            if (_speedBoost == true)
            {
                if (powerLevel > 0.95f)  //if stick movement is over 95% of max
                {
                    boost = 2.7f;
                }
                if( powerLevel > 0.98f) //if stick movement is stuck at max
                {
                    boost = 5.4f; //2x
                }
            }
            return boost;
        }

        #endregion
    }
}
