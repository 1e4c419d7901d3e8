/*
 * Shows a popup at the end of a level: a failure panel with an animated character, or a success
 * panel with an LED clock, a medal bar and medals earned. The constructor picks the button text
 * and records the level time and medal thresholds. LoadContent then centres the box and calls
 * LoadContent_SpritesAndLCD, which for completed levels first calls LoadContent_Times to work out
 * the countdowns and the pointer travel that the sprites are built with. Update lets each sprite
 * count down and, as each timer runs out, changes its expression once, reveals medals and plays
 * sounds, while the pointer's progress drives the LED count. HandleInput raises Accepted or
 * Cancelled and exits, and Draw applies the bounce transform during transitions.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input.Touch;
#endregion

namespace GP
{
    /// <summary>
    /// Just displays an end of level message overlay.
    /// </summary>
    class MessageLevelEndScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Seconds until the next LED tick sound while the counter is running; Update resets it to
        /// 0.14 each time it drops below zero.
        /// </summary>
        float _LEDaudioTimer = 0.14f;
        /// <summary>
        /// Every sprite this screen creates, in creation order; Update and Draw walk it in that
        /// order. The initial capacity of 2 is only a starting size, since a gold result adds more
        /// sprites than that.
        /// </summary>
        List<Sprite> _sprites = new List<Sprite>(2);

        /// <summary>
        /// Screen centre, used by _cameraMatrixFixedAndCentred as the pivot for the bounce scaling.
        /// </summary>
        private readonly float _halfScreenX = Game1.ScreenX / 2;
        private readonly float _halfScreenY = Game1.ScreenY / 2;

        /// <summary>
        /// Pixel length of the pointer's full travel along the medal bar; a target distance of 1
        /// moves the pointer this far.
        /// </summary>
        private const float _medalBarLength = 400;

        /// <summary>
        /// Per-medal countdowns in seconds, copied into each medal sprite's Timer;
        /// LoadContent_Times sets only the ones for medals that will be shown.
        /// </summary>
        private float _mtimerMedalGold;
        private float _mtimerMedalSilver;
        private float _mtimerMedalBronze;
        private float _mtimerStandTime;
        private float _mtimerPointerDelay;
        private float _mtimerPointerSpeed;
        private float _mtimerLEDIncrementSpeed;
        /// <summary>
        /// Seconds the pointer takes to travel to its end point; it also sets how long the LED
        /// count takes to reach the level time.
        /// </summary>
        private float _mtimerTargetTime;
        /// <summary>
        /// Pointer travel as a fraction of _medalBarLength, clamped to 0.02..1, where the bar is
        /// split into thirds for gold, silver and bronze.
        /// </summary>
        private float _mtimerTargetDistance;

        private string _message;

        private Texture2D _gradientTexture;
        private Texture2D _backgroundTexture;
        private Texture2D _LEDbackTexture;
        private Vector2 _LEDbackPosition;
        private Vector2 _LEDtextPosition;
        private string _LEDtext;
        /// <summary>
        /// Level time passed to the constructor; it is the value the LED shows once the pointer has
        /// arrived.
        /// </summary>
        private float _LEDtimeTotal;
        /// <summary>
        /// Running LED value, advanced in Update only while the pointer is between its start and
        /// end points.
        /// </summary>
        private float _LEDtimeCurrent;
        private Texture2D _medalBarTexture;
        private Texture2D _medalBarPointer;
        private Vector2 _medalBarPosition;
        private Vector2 _medalGoldPosition;
        private Vector2 _medalSilverPosition;
        private Vector2 _medalBronzePosition;
        /// <summary>
        /// Medal thresholds in the same units as the level time; LoadContent_Times divides by them,
        /// so they must be non-zero and differ.
        /// </summary>
        private float _medalGoldMaxTime;
        private float _medalSilverMaxTime;
        /// <summary>
        /// Centre of the gold badge texture, used as the draw origin for all three placeholder
        /// badges in Draw.
        /// </summary>
        private Vector2 _medalOrigin;

        SpriteBatchTexts _spriteBatchTexts;

        /// <summary>
        /// Event raised when the level is accepted.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;
        /// <summary>
        /// Raised from HandleInput on menu cancel, with the index of the player who pressed it.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Cancelled;
        public event EventHandler<PlayerIndexEventArgs> Purchased;

        /// <summary>
        /// Transition effect of message box.
        /// </summary>
        MessageBoxTransitionEffect _transitionEffect;
        public MessageBoxTransitionEffect TransitionEffect
        {
            get { return _transitionEffect; }
        }

        Sprite _spritePointer;

        /// <summary>
        /// Ends of the pointer's straight path; Update compares the pointer's X against both to
        /// decide whether the LED is counting or finished.
        /// </summary>
        Vector2 _pointerPosStart;
        Vector2 _pointerPosEnd;

        Sprite _spriteFail;
        Sprite _spriteFailScratch;

        Sprite _spriteGold;

        Sprite _spriteSilver;
        Sprite _spriteSilverMouth;

        Sprite _spriteBronze;
        Sprite _spriteBronzeSweat;
        Texture2D _sweatTexture;

        Sprite _spriteMedalGold;
        Sprite _spriteMedalSilver;
        Sprite _spriteMedalBronze;

        float _cameraMatrixZoom;
        float _cameraMatrixZoomX;
        float _cameraMatrixZoomY;
        float _cameraMatrixRotation;

        /// <summary>
        /// Scales about the screen centre: it moves the centre to the origin, scales X and Y by the
        /// bounce curve values, rotates, then moves back. Without the two translations the popup
        /// would grow and shrink from the top-left corner.
        /// </summary>
        Matrix _cameraMatrixFixedAndCentred
        {
            get
            {
                return (Matrix.Identity *
                        Matrix.CreateTranslation(new Vector3(-_halfScreenX, -_halfScreenY, 0)) *
                        Matrix.CreateScale(_cameraMatrixZoomX, _cameraMatrixZoomY, _cameraMatrixZoomY) *
                        Matrix.CreateRotationZ(_cameraMatrixRotation) *
                        Matrix.CreateTranslation(new Vector3(_halfScreenX, _halfScreenY, 0)));
            }
        }

        Vector2 _textSize = new Vector2();
        Vector2 _textPosition;
        Rectangle _backgroundRectangle;

        Color titleColor;
        Color textColor;
        Color shadowColor;
        Color shadowButtonColor;
        Color fadeColor;

        /// <summary>
        /// Chooses the background texture, the sprites, the timing branch in LoadContent_Times and
        /// which parts Update and Draw touch.
        /// </summary>
        LevelCompletionStatus _levelCompletionStatus;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor. Pass in the level time spent
        /// </summary>
        public MessageLevelEndScreen(float time, LevelCompletionStatus levelCompletionStatus, float silverTargetTime, float goldTargetTime, bool showSkipOption)
        {
            // Only stores values and builds text here; nothing is measured or loaded until
            // LoadContent.
            this._levelCompletionStatus = levelCompletionStatus;
            this._medalSilverMaxTime = silverTargetTime;
            this._medalGoldMaxTime = goldTargetTime;
            if (levelCompletionStatus == LevelCompletionStatus.NotCompleted)
            {
                // The leading spaces and trailing padding shift and widen the measured string,
                // which in turn sets the box size and position in LoadContent.
                _message = "     Level Failed";
                if (showSkipOption)
                    _message += "\n\n\n[A] Retry  [B] Skip";
                else
                    _message += "\n\n\n[A] Retry             ";
            }
            else
            {
                // The LED starts at zero and is only set for completed levels; Draw reads it only
                // on that path, so it stays unset after a failure.
                _LEDtext = 0f.ToTimeStringHHMMSSs();
                _LEDtimeTotal = time;
                _message = "";
                if (showSkipOption)
                    _message += "\n\n\n\n\n[A] Next  [B] Retry            ";
                else
                    _message += "\n\n\n\n\n[B] Retry                        ";
            }

            // Marks the screen as an overlay so the gameplay screen beneath stays visible behind
            // the dimmed backbuffer.
            IsPopup = true;

            // Both transitions last a third of a second, which is the span over which Draw
            // evaluates the bounce curves.
            TransitionOnTime = TimeSpan.FromSeconds(0.33);
            TransitionOffTime = TimeSpan.FromSeconds(0.33);

            _transitionEffect = MessageBoxTransitionEffect.Bounce;

            textColor = Dashboard.PopupTextColor;
            shadowColor = Color.Green;
            fadeColor = Color.White;
            shadowButtonColor = Color.DarkGreen;
        }


        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            // The order matters: the message must be measured and _backgroundRectangle set before
            // LoadContent_SpritesAndLCD, because every sprite and panel position is derived from
            // that rectangle.
            ContentManager content = ScreenManager.Game.Content;
            _gradientTexture = content.Load<Texture2D>("Textures/System/gradient");

            if (_levelCompletionStatus == LevelCompletionStatus.NotCompleted)
                _backgroundTexture = content.Load<Texture2D>("Textures/Menus/FailBack");
            else
                _backgroundTexture = content.Load<Texture2D>("Textures/Menus/Menu_PopupE");

            _LEDbackTexture = content.Load<Texture2D>("Textures/Menus/LCD_Back");
            _medalBarTexture = content.Load<Texture2D>("Textures/Menus/Medal_Bar");
            _medalBarPointer = content.Load<Texture2D>("Textures/Menus/LCDarrow");
            _sweatTexture = content.Load<Texture2D>("Textures/Menus/GerbilBronzeDrip");

            _spriteBatchTexts = new SpriteBatchTexts();
            _spriteBatchTexts.LoadContent(content, ScreenManager);

            SpriteFont font = ScreenManager.SpriteFonts.MenuSpriteFont;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // Uses 70% of the viewport height so the box is centred higher than the middle of the
            // screen.
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height * 0.7f);

            _textSize = font.MeasureString(_message);
            // Centres the text in that area. For example, a 1280x720 viewport gives (1280, 504); a
            // 300x150 message then lands at (490, 177) and the border rectangle becomes (458, 161,
            // 364, 182).
            _textPosition = (viewportSize - _textSize) / 2;

            // The background includes a border somewhat larger than the text itself.
            _backgroundRectangle = new Rectangle((int)_textPosition.X - 32,
                                                 (int)_textPosition.Y - 16,
                                                 (int)_textSize.X + 64,
                                                 (int)_textSize.Y + 32);

            _cameraMatrixZoom = 1;
            _cameraMatrixRotation = 0;

            // Runs before the pause flag is cleared and after the rectangle is known.
            LoadContent_SpritesAndLCD();
            
            // Cleared here, in every Update and in UnloadContent, so the flag stays false for the
            // whole life of this popup.
            this.ScreenManager.IsGamePaused = false;
        }

        /// <summary>
        /// Builds the sprites for the result, all positioned from _backgroundRectangle. For
        /// completed levels it first calls LoadContent_Times, because the pointer path and sprite
        /// timers are built from the values it computes.
        /// </summary>
        void LoadContent_SpritesAndLCD()
        {
            // medal bar
            if (_levelCompletionStatus != LevelCompletionStatus.NotCompleted)
            {
                // Centre of the background box; the medal bar, LED panel and medal row are fixed
                // pixel offsets from it.
                Vector2 backgroundCentre = new Vector2(_backgroundRectangle.X + _backgroundRectangle.Width / 2f, _backgroundRectangle.Y + _backgroundRectangle.Height / 2f);
                _medalBarPosition = new Vector2(backgroundCentre.X - 230, backgroundCentre.Y - 40);
                
                _LEDbackPosition = new Vector2(backgroundCentre.X - 45, backgroundCentre.Y - 140);

                float medalSpace = 130;
                Vector2 medalPosition = new Vector2(backgroundCentre.X - 125, backgroundCentre.Y + 70);
                _medalGoldPosition = new Vector2(medalPosition.X, medalPosition.Y);
                _medalSilverPosition = new Vector2(medalPosition.X + medalSpace, medalPosition.Y);
                _medalBronzePosition = new Vector2(medalPosition.X + medalSpace * 2, medalPosition.Y);
                // Uses the gold badge's size for the origin, so it only centres the other badges
                // correctly if they are the same size.
                _medalOrigin = new Vector2(_screenManager.LevelBadge_Gold.Width / 2, _screenManager.LevelBadge_Gold.Height / 2);

                // times
                LoadContent_Times();
            }

            // gerbil
            float spriteStandZ = 1.15f;
            float horizontalOffset = -170;

            // Anchor for the character sprite near the top middle of the box; the completed cases
            // shift it 170 px left.
            Vector2 backgroundStart = new Vector2(_backgroundRectangle.X + _backgroundRectangle.Width / 2 - 20, _backgroundRectangle.Y + 105);

            if (_levelCompletionStatus != LevelCompletionStatus.NotCompleted)
            {
                // pointer
                _pointerPosStart = new Vector2(_medalBarPosition.X + 30, _medalBarPosition.Y + 40);
                // End X is the start plus the clamped fraction of the bar length; for example, a
                // fraction of 0.5 puts it 200 px right of the start.
                _pointerPosEnd = new Vector2(_pointerPosStart.X + _medalBarLength * _mtimerTargetDistance, _pointerPosStart.Y);
                List<Vector2> pointerPoints = new List<Vector2>();
                pointerPoints.Add(_pointerPosStart);
                pointerPoints.Add(_pointerPosEnd);

                _spritePointer = new Sprite("pointer", ExpressionState.None, _pointerPosStart.X, _pointerPosStart.Y, 0.6f, this, _screenManager);
                _spritePointer.Load(_medalBarPointer, null, AppearanceType.SimpleFade, 0.5f);
                _spritePointer.IsVisible = true;
                // The pointer waits _mtimerPointerDelay seconds, then moves at _mtimerPointerSpeed
                // along the two points and stops after one pass.
                _spritePointer.WaypointController = new WaypointController(_pointerPosStart, _mtimerPointerDelay, pointerPoints, _mtimerPointerSpeed, WaypointEndBehaviour.OnceOnly, 0.0f);
                _sprites.Add(_spritePointer);
            }

            switch (_levelCompletionStatus)
            {
                case LevelCompletionStatus.NotCompleted:
                    float failY = 30;
                    float failX = 20;
                    // standard ok gerbil 
                    _spriteFail = new Sprite("fail", ExpressionState.SpriteIdle, backgroundStart.X + failX, backgroundStart.Y + failY, 1.05f, this, _screenManager);
                    _spriteFail.Load(null, null);
                    _spriteFail.RunOnce = false;
                    // _mtimerStandTime is still zero on this path because LoadContent_Times only
                    // runs for completed levels, so the fail expression starts on the first
                    // Update.
                    _spriteFail.Timer = _mtimerStandTime;
                    _sprites.Add(_spriteFail);

                    // scratch gerbil
                    _spriteFailScratch = new Sprite("fail scratch", ExpressionState.SpriteScratchIdle, backgroundStart.X + failX, backgroundStart.Y + failY, 1.05f, this, _screenManager);
                    _spriteFailScratch.Load(null, null, AppearanceType.SimpleFade);
                    _spriteFailScratch.RunOnce = false;
                    // The scratch overlay is hidden and counts down 1.4 s before Update reveals it
                    // and switches it to its fail expression.
                    _spriteFailScratch.Timer = 1.4f;
                    _spriteFailScratch.IsVisible = false;
                    _sprites.Add(_spriteFailScratch);

                    break;
                case LevelCompletionStatus.Completed_Gold:
                    // Gold gerbil 
                    backgroundStart.X = backgroundStart.X + horizontalOffset;
                    // The stand timer delays the switch from idle to the gold expression until
                    // after the pointer and medal timers set in LoadContent_Times.
                    _spriteGold = new Sprite("gold", ExpressionState.SpriteIdle, backgroundStart.X, backgroundStart.Y, spriteStandZ, this, _screenManager);
                    _spriteGold.Load(null, null);
                    _spriteGold.RunOnce = false;
                    _spriteGold.Timer = _mtimerStandTime;
                    _sprites.Add(_spriteGold);

                    break;
                case LevelCompletionStatus.Completed_Silver:
                    backgroundStart.X = backgroundStart.X + horizontalOffset;
                    _spriteSilver = new Sprite("silver", ExpressionState.SpriteIdle, backgroundStart.X, backgroundStart.Y, spriteStandZ, this, _screenManager);
                    _spriteSilver.Load(null, null);
                    _spriteSilver.RunOnce = false;
                    _spriteSilver.Timer = _mtimerStandTime;
                    _sprites.Add(_spriteSilver);

                    // Mouth overlay drawn at the same spot as the silver sprite, starting hidden
                    // and fully faded; Update shows it when the silver expression starts.
                    _spriteSilverMouth = new Sprite("silver mouth", ExpressionState.SpriteSilverMouthIdle, backgroundStart.X, backgroundStart.Y, spriteStandZ, this, _screenManager);
                    _spriteSilverMouth.Load(null, null, AppearanceType.SimpleFade, 0.1f);
                    _spriteSilverMouth.IsVisible = false;
                    _spriteSilverMouth.SetFade(0f);
                    _sprites.Add(_spriteSilverMouth);

                    break;
                case LevelCompletionStatus.Completed_Bronze:
                    backgroundStart.X = backgroundStart.X + horizontalOffset;
                    _spriteBronze = new Sprite("bronze", ExpressionState.SpriteIdle, backgroundStart.X, backgroundStart.Y, spriteStandZ, this, _screenManager);
                    _spriteBronze.Load(null, null);
                    _spriteBronze.RunOnce = false;
                    _spriteBronze.Timer = _mtimerStandTime;
                    _sprites.Add(_spriteBronze);

                    // The sweat drop runs from 20 px left of and 40 px above the character down 60
                    // px, then uses the Teleport end behaviour with a speed of 40.
                    Vector2 start = new Vector2(backgroundStart.X - 20, backgroundStart.Y - 40);
                    Vector2 drip = new Vector2(start.X, start.Y + 60);
                    List<Vector2> sweatPoints = new List<Vector2>();
                    sweatPoints.Add(start);
                    sweatPoints.Add(drip);

                    _spriteBronzeSweat = new Sprite("bronze sweat", ExpressionState.None, start.X, start.Y, spriteStandZ, this, _screenManager);
                    _spriteBronzeSweat.Load(_sweatTexture, null, AppearanceType.SimpleFade, 0.22f);
                    _spriteBronzeSweat.IsVisible = false;
                    // It stays hidden until the bronze expression starts; Update then shows or
                    // hides it by its Y position.
                    _spriteBronzeSweat.WaypointController = new WaypointController(start, 0, sweatPoints, 40, WaypointEndBehaviour.Teleport, 0);
                    _sprites.Add(_spriteBronzeSweat);
                    
                    break;
            }

            float spriteMedalZ = 1.15f;

            // medals - bronze first, because we dont have to go back on completing a new level
            if (_levelCompletionStatus == LevelCompletionStatus.Completed_Gold || _levelCompletionStatus == LevelCompletionStatus.Completed_Silver || _levelCompletionStatus == LevelCompletionStatus.Completed_Bronze)
            {
                _spriteMedalBronze = new Sprite("medal bronze", ExpressionState.None, _medalBronzePosition.X, _medalBronzePosition.Y, spriteMedalZ, this, _screenManager);
                _spriteMedalBronze.Load(_screenManager.LevelBadge_Bronze, null, AppearanceType.Bounce);
                _spriteMedalBronze.RunOnce = false;
                // Each medal sprite waits on its own countdown and starts hidden, so Update can
                // reveal them one by one with a particle effect and sound.
                _spriteMedalBronze.Timer = _mtimerMedalBronze;
                _spriteMedalBronze.IsVisible = false;
                _sprites.Add(_spriteMedalBronze);
            }

            if (_levelCompletionStatus == LevelCompletionStatus.Completed_Gold || _levelCompletionStatus == LevelCompletionStatus.Completed_Silver)
            {
                _spriteMedalSilver = new Sprite("medal silver", ExpressionState.None, _medalSilverPosition.X, _medalSilverPosition.Y, spriteMedalZ, this, _screenManager);
                _spriteMedalSilver.Load(_screenManager.LevelBadge_Silver, null, AppearanceType.Bounce);
                _spriteMedalSilver.RunOnce = false;
                _spriteMedalSilver.Timer = _mtimerMedalSilver;
                _spriteMedalSilver.IsVisible = false;
                _sprites.Add(_spriteMedalSilver);
            }

            if (_levelCompletionStatus == LevelCompletionStatus.Completed_Gold)
            {
                _spriteMedalGold = new Sprite("medal gold", ExpressionState.None, _medalGoldPosition.X, _medalGoldPosition.Y, spriteMedalZ, this, _screenManager);
                _spriteMedalGold.Load(_screenManager.LevelBadge_Gold, null, AppearanceType.Bounce);
                _spriteMedalGold.RunOnce = false;
                _spriteMedalGold.Timer = _mtimerMedalGold;
                _spriteMedalGold.IsVisible = false;
                _sprites.Add(_spriteMedalGold);
            }
        }

        /// <summary>
        /// Turns the level time and the two thresholds into a bar fraction, pointer speed, LED rate
        /// and per-sprite countdowns. It must run before the sprites are built, since their timers
        /// and the pointer path read these fields.
        /// </summary>
        void LoadContent_Times()
        {
            // Guards the divisions below: gold and bronze divide by a threshold, and silver
            // divides by the gap between the two thresholds.
            if (_medalGoldMaxTime == 0 || _medalSilverMaxTime == 0 || _medalSilverMaxTime == _medalGoldMaxTime)
            {
                throw new Exception("Bad medal times for level");
            }
            //pointer will stop after first hit target
            if (_levelCompletionStatus == LevelCompletionStatus.Completed_Gold)
            {
                // Gold uses the first third of the bar: a 30 s time against a 45 s gold threshold
                // gives 30 / 45 / 3 = 0.222. Medals appear at 1, 1.5 and 2 s, and the character's
                // expression changes at 2.5 s.
                _mtimerTargetDistance = _LEDtimeTotal / _medalGoldMaxTime / 3f;
                _mtimerTargetTime = 2.0f;
                _mtimerStandTime = 2.5f;

                _mtimerMedalGold = _mtimerTargetTime;
                _mtimerMedalSilver = 1.5f;
                _mtimerMedalBronze = 1f;
            }
            else if (_levelCompletionStatus == LevelCompletionStatus.Completed_Silver)
            {
                // Silver uses the middle third: with gold 45, silver 60 and time 50, (50 - 45) /
                // (60 - 45) * 0.333 + 0.333 = 0.444.
                _mtimerTargetDistance = (_LEDtimeTotal - _medalGoldMaxTime) / (_medalSilverMaxTime - _medalGoldMaxTime) * 0.333f + 0.333f;
                _mtimerTargetTime = 2.5f;
                _mtimerStandTime = 3f;

                _mtimerMedalSilver = _mtimerTargetTime;
                _mtimerMedalBronze = 2f;
            }
            else if (_levelCompletionStatus == LevelCompletionStatus.Completed_Bronze)
            {
                // Bronze uses the last third, scaled by the silver threshold: with silver 60 and
                // time 90, (90 - 60) / 60 * 0.333 + 0.666 = 0.8325, and anything past the end is
                // clamped to 1 below.
                _mtimerTargetDistance = (_LEDtimeTotal - _medalSilverMaxTime) / (_medalSilverMaxTime) * 0.333f + 0.666f;
                _mtimerTargetTime = 3f;
                _mtimerStandTime = 3.5f;

                _mtimerMedalBronze = _mtimerTargetTime;
            }
            else
            {
                // A distance of 100 always clamps to 1, which is a full bar.
                _mtimerTargetDistance = 100;
                _mtimerTargetTime = 3f;
                _mtimerStandTime = 3.5f;
            }

            // The lower bound keeps a non-zero distance, so the pointer speed computed next is
            // never zero.
            _mtimerTargetDistance = MathHelper.Clamp(_mtimerTargetDistance, 0.02f, 1f);
            _mtimerPointerDelay = 0.4f;
            // Speed that covers the distance in exactly _mtimerTargetTime seconds; for example,
            // 0.222 * 400 / 2 gives about 44.4 px per second.
            _mtimerPointerSpeed = _mtimerTargetDistance * _medalBarLength / _mtimerTargetTime;
            
            // LED units per second so the count reaches the level time over the same span; a 30 s
            // time with a 2 s travel counts 15 per second.
            _mtimerLEDIncrementSpeed = _LEDtimeTotal / _mtimerTargetTime;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the state of the message box screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Uses the frame's elapsed seconds for sprite countdowns, the LED rate and the tick
            // timer.
            float timeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;

            this.ScreenManager.IsGamePaused = false;
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // update sprites
            foreach (Sprite sprite in _sprites)
                sprite.Update(timeDelta);
            // A second pass that runs only after every sprite has had Update.
            foreach (Sprite sprite in _sprites)
                sprite.UpdateAfterPhysics(timeDelta);
            
            // Each branch checks Timer <= 0 together with !RunOnce. RunOnce was set false at load
            // and is set true here, so each expression change and sound fires only once.
            switch (_levelCompletionStatus)
            {
                case LevelCompletionStatus.NotCompleted:
                    // standard gerbil
                    if (_spriteFail.Timer <= 0 && !_spriteFail.RunOnce)
                    {
                        // Switches to the fail expression and plays the failure sound once the
                        // stand timer has run out.
                        _spriteFail.SetExpressionState(ExpressionState.SpriteFail);
                        _spriteFail.RunOnce = true;
                        _screenManager.AudioManager.PlaySound(Audio.SoundItemID.Failure, 1f);
                    }
                    if (_spriteFailScratch.Timer <= 0 && !_spriteFailScratch.RunOnce)
                    {
                        _spriteFailScratch.IsVisible = true;
                        _spriteFailScratch.SetExpressionState(ExpressionState.SpriteScratchFail);
                        _spriteFailScratch.RunOnce = true;
                    }
                    break;

                case LevelCompletionStatus.Completed_Gold:
                    if (_spriteGold.Timer <= 0 && !_spriteGold.RunOnce)
                    {
                        _spriteGold.SetExpressionState(ExpressionState.SpriteGold);
                        _spriteGold.RunOnce = true;
                    }
                    break;
                case LevelCompletionStatus.Completed_Silver:
                    if (_spriteSilver.Timer <= 0 && !_spriteSilver.RunOnce)
                    {
                        _spriteSilver.SetExpressionState(ExpressionState.SpriteSilver);
                        // The mouth overlay starts moving and becomes visible in the same frame as
                        // the silver expression, so the two stay in step.
                        _spriteSilverMouth.SetExpressionState(ExpressionState.SpriteSilverMouthMoving);
                        _spriteSilver.RunOnce = true;
                        _spriteSilverMouth.IsVisible = true;
                    }
                    break;

                case LevelCompletionStatus.Completed_Bronze:
                    if (_spriteBronze.Timer <= 0 && !_spriteBronze.RunOnce)
                    {
                        _spriteBronze.SetExpressionState(ExpressionState.SpriteBronze);
                        _spriteBronze.RunOnce = true;
                    }
                    // The sweat only shows after the bronze expression starts: visible while its Y
                    // is below 145 and hidden once it passes 145; at exactly 145 it keeps its
                    // previous visibility.
                    if (_spriteBronze.RunOnce)
                    {
                        //sweat
                        if (_spriteBronzeSweat.Position.Y < 145f)
                            _spriteBronzeSweat.IsVisible = true;
                        else if (_spriteBronzeSweat.Position.Y > 145)
                            _spriteBronzeSweat.IsVisible = false;
                    }
                    break;

            }

            // The status check comes first, so _spriteMedalGold, which only exists for gold, is
            // never read on other results.
            if (_levelCompletionStatus == LevelCompletionStatus.Completed_Gold && _spriteMedalGold.Timer <= 0 && !_spriteMedalGold.RunOnce)
            {
                _spriteMedalGold.IsVisible = true;
                _spriteMedalGold.RunOnce = true;
                _screenManager.EffectsManagerMenus.CreateParticleEffect(ParticleEffectType.MenuMedalGold_01, new Vector2(_spriteMedalGold.Position.X, _spriteMedalGold.Position.Y));
                _screenManager.AudioManager.PlaySound(Audio.SoundItemID.MenuMedalAppear, 0.5f);
                _screenManager.AudioManager.PlaySound(Audio.SoundItemID.Wipeout);
            }
            if (_levelCompletionStatus == LevelCompletionStatus.Completed_Gold || _levelCompletionStatus == LevelCompletionStatus.Completed_Silver)
            {
                if (_spriteMedalSilver.Timer <= 0 && !_spriteMedalSilver.RunOnce)
                {
                    _spriteMedalSilver.IsVisible = true;
                    _spriteMedalSilver.RunOnce = true;
                    _screenManager.EffectsManagerMenus.CreateParticleEffect(ParticleEffectType.MenuMedalSilver_01, new Vector2(_spriteMedalSilver.Position.X, _spriteMedalSilver.Position.Y));
                    _screenManager.AudioManager.PlaySound(Audio.SoundItemID.MenuMedalAppear, 1f);
                }
            }
            if (_levelCompletionStatus == LevelCompletionStatus.Completed_Gold || _levelCompletionStatus == LevelCompletionStatus.Completed_Silver || _levelCompletionStatus == LevelCompletionStatus.Completed_Bronze)
            {
                if (_spriteMedalBronze.Timer <= 0 && !_spriteMedalBronze.RunOnce)
                {
                    _spriteMedalBronze.IsVisible = true;
                    _spriteMedalBronze.RunOnce = true;
                    _screenManager.EffectsManagerMenus.CreateParticleEffect(ParticleEffectType.MenuMedalBronze_01, new Vector2(_spriteMedalBronze.Position.X, _spriteMedalBronze.Position.Y));
                    _screenManager.AudioManager.PlaySound(Audio.SoundItemID.MenuMedalAppear, 1f);
                }
            }
            
            if (_levelCompletionStatus != LevelCompletionStatus.NotCompleted)
            {
                // Counts only while the pointer is strictly between 1 px past its start and 5 px
                // before its end, so the particle trail, LED count and ticks stop just short of
                // arrival.
                if (_spritePointer.Position.X > _pointerPosStart.X + 1 && _spritePointer.Position.X < _pointerPosEnd.X - 5)
                {
                    _screenManager.EffectsManagerMenus.CreateParticleEffect(ParticleEffectType.MenuPointer_01, new Vector2(_spritePointer.Position.X, _spritePointer.Position.Y));

                    // Accumulates by rate times frame time, so the shown value can end slightly
                    // off the true time; the branch below corrects it.
                    _LEDtimeCurrent += _mtimerLEDIncrementSpeed * timeDelta;
                    _LEDtext = _LEDtimeCurrent.ToTimeStringHHMMSSs();

                    // Plays a quiet tick at most once per 0.14 s, however fast frames arrive.
                    _LEDaudioTimer -= timeDelta;
                    if (_LEDaudioTimer < 0)
                    {
                        _LEDaudioTimer = 0.14f;
                        _screenManager.AudioManager.PlaySound(Audio.SoundItemID.MenuLEDTick, 0.2f);
                    }
                }
                else if (_spritePointer.Position.X >= _pointerPosEnd.X - 5)
                {
                    // Once the pointer is within 5 px of the end, the LED is set to the exact
                    // level time and is no longer accumulated.
                    _LEDtext = _LEDtimeTotal.ToTimeStringHHMMSSs();
                }
            }
        }

        /// <summary>
        /// Clears the pause flag again as the popup is unloaded.
        /// </summary>
        public override void UnloadContent()
        {
            base.UnloadContent();

            this.ScreenManager.IsGamePaused = false;
        }

        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted and
            // Cancelled events, so they can tell which player triggered them.
            PlayerIndex playerIndex;

            // Select is checked first, so if both select and cancel arrive in the same frame only
            // Accepted is raised. Both paths call ExitScreen after raising the event.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }

        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Sprites take the frame time in Draw as well as in Update.
            float timeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.SpriteFonts.MenuSpriteFont;
            
            // Dims what lies behind the popup to a fifth of the transition alpha.
            ScreenManager.FadeBackBufferToBlack((TransitionAlpha / 5));

            byte fadeAlpha = 0;

            // The bounce transform and curve-driven alpha apply only while transitioning on or
            // off; once fully active, the popup is drawn unscaled at TransitionAlpha.
            bool applyBounceEffect = _transitionEffect == MessageBoxTransitionEffect.Bounce &&
                (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.TransitionOff);

            if (applyBounceEffect)
            {
                // The horizontal and vertical scale come from separate curves on the screen
                // manager; they feed _cameraMatrixFixedAndCentred in the Begin call below.
                _cameraMatrixZoomX = _screenManager.CurveBounceWindow_H.Evaluate(TransitionPositionInverse);
                _cameraMatrixZoomY = _screenManager.CurveBounceWindow_V.Evaluate(TransitionPositionInverse);
                fadeAlpha = (byte)(255f * _screenManager.CurveBounceWindow_A.Evaluate(TransitionPositionInverse));

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, _cameraMatrixFixedAndCentred);
            }
            else
            {
                // No transform matrix here, so the popup is drawn at its laid-out size.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                fadeAlpha = TransitionAlpha;
            }
            
            // Draw fade and background rectangles and text
            titleColor.A = fadeAlpha;
            // Every draw colour takes the same alpha each frame, so the box, text and sprites fade
            // together.
            textColor.A = fadeAlpha;
            this.shadowColor.A = fadeAlpha;
            this.shadowButtonColor.A = fadeAlpha;
            fadeColor.A = fadeAlpha;

            // The box is stretched to the rectangle computed from the measured message in
            // LoadContent.
            spriteBatch.Draw(_backgroundTexture, _backgroundRectangle, fadeColor);
            
            // did we make it?
            if (_levelCompletionStatus != LevelCompletionStatus.NotCompleted)
            {
                // medal bar
                spriteBatch.Draw(_LEDbackTexture, _LEDbackPosition, fadeColor);
                spriteBatch.Draw(_medalBarTexture, _medalBarPosition, fadeColor);

                Vector2 LEDtextSize = ScreenManager.SpriteFonts.LEDSpriteFont.MeasureString(_LEDtext);
                // Right-aligns the LED text: the string's right edge stays 290 px from the panel's
                // left, so longer times grow leftward.
                _LEDtextPosition = new Vector2(_LEDbackPosition.X - LEDtextSize.X + 290, _LEDbackPosition.Y + 25);
                spriteBatch.DrawString(ScreenManager.SpriteFonts.LEDSpriteFont, _LEDtext, _LEDtextPosition, fadeColor);

                Color medalColourA = fadeColor;
                // All three badges are drawn as half-alpha placeholders at 0.9 scale; the earned
                // medal sprites appear over them when their timers run out.
                medalColourA.A = (byte)(fadeColor.A * 0.5f);
                spriteBatch.Draw(_screenManager.LevelBadge_Bronze, _medalBronzePosition, null, medalColourA, 0, _medalOrigin, 0.9f, SpriteEffects.None, 0f);
                spriteBatch.Draw(_screenManager.LevelBadge_Silver, _medalSilverPosition, null, medalColourA, 0, _medalOrigin, 0.9f, SpriteEffects.None, 0f);
                spriteBatch.Draw(_screenManager.LevelBadge_Gold, _medalGoldPosition, null, medalColourA, 0, _medalOrigin, 0.9f, SpriteEffects.None, 0f);

            }

            // The message is drawn after the background and medal bar, so it sits on top of them.
            _spriteBatchTexts.Draw(spriteBatch, _message, _textPosition, textColor, fadeColor);

            // draw sprites
            foreach (Sprite sprite in _sprites)
                sprite.Draw(timeDelta, spriteBatch, font, fadeAlpha);

            // Sprites are drawn last and in list order, so they appear above the box, bar and
            // text.
            spriteBatch.End();
        }

        #endregion
    }
}
