/*
 * Builds a menu screen that shows a shop message over a small physics scene. LoadContent places
 * invisible grounds and three merchandise sprites that start hidden, each with its own Timer;
 * Update reveals each sprite with a pop sound once its Timer reaches zero, and drops a single
 * apostrophe letter block from above the screen after 4.5 seconds. Textures come from a
 * screen-local ContentManager created in Initialize, so Initialize must run before LoadContent,
 * and UnloadContent frees them together. Draw fades the message in step with the screen transition
 * before the base draw runs.
 */
using System;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using GP.Audio;

namespace GP
{
    class MerchandiseMenuScreen : MenuScreen
    {
        /// <summary>
        /// The screen's only menu entry; LoadContent wires its Selected event to OnCancel.
        /// </summary>
        MenuEntry _backMenuEntry = new MenuEntry("Back");

        const float _fadeInTotalTime = 2.0f;
        float _fadeInTimer = _fadeInTotalTime;
        private float _videoLoadTimer = 0.5f;
        private ContentManager _localContentManager;
        private bool _videoHasStartedPlaying;
        Texture2D _hsi;

        private PlainBlock _plainBlockTzardz;
        /// <summary>
        /// Seconds left before the apostrophe block spawns; Update counts it down each frame.
        /// </summary>
        private float _timerApostropheBlock = 4.5f;
        private Sprite _spriteMug;
        private Sprite _spriteButtons;
        private Sprite _spriteShirts;

        public MerchandiseMenuScreen()
            : base("Gerbil Shopping", true, false, 16.0f, 6, -10.0f)
        {
            // These half-second transitions also drive the message fade in Draw, through
            // TransitionPosition.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            _positionTopMenuItem = Dashboard.menuItemTopLeft_CreditsMenuScreen;
        }

        public override void Initialize()
        {
            base.Initialize();

            _camera.ConfigureForMenuUsage();
            // A separate manager lets UnloadContent release the merchandise textures together
            // without unloading content held by the shared ScreenManager.ContentManager.
            _localContentManager = new ContentManager(Game1.GameServices);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            //Invisible Ground block, for starting physics off
            Ground lowerGround = new Ground("LowerGround", 630, 670, 1040, 16.0f, false, false, true,
                1.0f, 0.2f, Color.White, Color.White, Color.White,
                PhysicsSimulator, this, this.ScreenManager, FarseerGames.FarseerPhysics.CollisionCategory.Cat2, false);
            // This ground uses CollisionCategory.Cat2, while the two right-hand panels further
            // down use CollisionCategory.All.
            lowerGround.Load(null);
            _actors.Add(lowerGround);

            _backMenuEntry.Selected += OnCancel;
            MenuEntries.Add(_backMenuEntry);

            //Sort out: Merchandise sprites
            Texture2D textureMerchMug = _localContentManager.Load<Texture2D>("Content/Textures/Menus/MerchMug");
            Texture2D textureMerchButtons = _localContentManager.Load<Texture2D>("Content/Textures/Menus/MerchButtons");
            Texture2D textureMerchShirts = _localContentManager.Load<Texture2D>("Content/Textures/Menus/MerchShirts");

            // All three sprites start hidden with RunOnce false, and Update reveals each one when
            // its Timer reaches zero. The Timer values stagger the reveals: shirts at 1.0, mug at
            // 1.5 and buttons at 2.0.
            _spriteShirts = new Sprite("shirts", 155, 450.0f, 1.65f, this, _screenManager);
            _spriteShirts.Load(textureMerchShirts, null, AppearanceType.Bounce);
            _spriteShirts.IsVisible = false;
            _spriteShirts.RunOnce = false;
            _spriteShirts.Timer = 1.0f;
            _actors.Add(_spriteShirts);

            _spriteMug = new Sprite("mug", 1020, 530, 1.4f, this, _screenManager);
            _spriteMug.Load(textureMerchMug, null, AppearanceType.Bounce);
            _spriteMug.IsVisible = false;
            _spriteMug.RunOnce = false;
            _spriteMug.Timer = 1.5f;
            _actors.Add(_spriteMug);

            _spriteButtons = new Sprite("buttons", 1110, 380, 1.4f, this, _screenManager);
            _spriteButtons.Load(textureMerchButtons, null, AppearanceType.Bounce);
            _spriteButtons.IsVisible = false;
            _spriteButtons.RunOnce = false;
            _spriteButtons.Timer = 2.0f;
            _actors.Add(_spriteButtons);

            //Ground to hold up sprites
            Ground lowerRightGround1 = new Ground("GroundPanelRight1", 1142, 319, 100, 100, false, false, true,
                1.0f, 0.2f, Color.White, Color.White, Color.White,
                PhysicsSimulator, this, this.ScreenManager, FarseerGames.FarseerPhysics.CollisionCategory.All, false);
            // These two panels sit under the right-hand sprite positions, around x 1142 to 1145.
            lowerRightGround1.Load(null);
            _actors.Add(lowerRightGround1);

            Ground lowerRightGround2 = new Ground("GroundPanelRight2", 1145, 264, 60, 10, false, false, true,
                1.0f, 0.2f, Color.White, Color.White, Color.White,
                PhysicsSimulator, this, this.ScreenManager, FarseerGames.FarseerPhysics.CollisionCategory.All, false);
            lowerRightGround2.Load(null);
            _actors.Add(lowerRightGround2);
        }

        public override void UnloadContent()
        {
            // The local textures are unloaded before Dispose and the base unload run.
            _localContentManager.Unload(); //user must reload everything next time anyway
            Dispose();
            base.UnloadContent();
        }

        public override void HandleInput(InputState input, GameTime gameTime)
        {
            // Reset to null on every input pass, before the base handling reads it.
            ControllingPlayer = null;

            base.HandleInput(input, gameTime);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            //Start: The Apostrophe block
            _timerApostropheBlock -= elapsedTime;

            // The block's width is the measured width of "'" in the large menu font plus 12. Its
            // height is given as 100, and the existing comment notes that the value does not
            // matter.
            if (_timerApostropheBlock < 0)
            {
                Vector2 measureSizeApostrophe = ScreenManager.SpriteFonts.MenuSpriteFontLargeWhite.MeasureString("'");
                char apostropheChar = '\'';
                Block blockApostrophe = new Block("Letter", 1135 , -200,
                    measureSizeApostrophe.X + 12.0f,
                    100, //doesn't matter, they shatter on the way, always
                    BlockStyle.Rectangle, Material.Steel, 1.0f, 0.0f, 0.0f,
                    Dashboard.LetterTopRight, //pass in the wall art vector2 value, we use it to pull off the texture
                    Color.LightGray, false, true, false, BlockPersonality.Letter, apostropheChar, PhysicsSimulator, this, this.ScreenManager,
                    FarseerGames.FarseerPhysics.CollisionCategory.All,
                    Dashboard.LetterBottomRight); //texture slice;

                blockApostrophe.Load(null);
                // Links the physics body back to the block that owns it, so code that handles the
                // body can reach the actor.
                blockApostrophe.Body.ActorOwningThisBody = blockApostrophe;
                _actors.Add(blockApostrophe);

                // Subtracting frame times from float.MaxValue never brings the timer below zero
                // again, so only one apostrophe block is ever spawned.
                _timerApostropheBlock = float.MaxValue;
            }
            //End : The Apostrophe block

            if (_spriteButtons.Timer <= 0 && !_spriteButtons.RunOnce)
            {
                // Setting RunOnce to true stops the reveal and the pop sound from repeating on
                // later frames while Timer stays at or below zero. The mug and shirts blocks below
                // follow the same pattern.
                _spriteButtons.RunOnce = true;
                _spriteButtons.IsVisible = true;
                _screenManager.AudioManager.PlaySound(SoundItemID.BlockMarkerPop, 1.0f, 0.0f, _spriteButtons.PositionPanForAudio);
            }

            if (_spriteMug.Timer <= 0 && !_spriteMug.RunOnce)
            {
                _spriteMug.RunOnce = true;
                _spriteMug.IsVisible = true;
                _screenManager.AudioManager.PlaySound(SoundItemID.BlockMarkerPop, 1.0f, 0.0f, _spriteMug.PositionPanForAudio);
            }

            if (_spriteShirts.Timer <= 0 && !_spriteShirts.RunOnce)
            {
                _spriteShirts.RunOnce = true;
                _spriteShirts.IsVisible = true;
                _screenManager.AudioManager.PlaySound(SoundItemID.BlockMarkerPop, 1.0f, 0.0f, _spriteShirts.PositionPanForAudio);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont fontMenu = ScreenManager.SpriteFonts.MenuSpriteFont;

            string message = "Show off your Gerbil Wizardary\n" +
                        "& support gerbil game creation\n" +
                        "by buying stuff from our shop\n" +
                        "                   at\n" +
                        "    www.merch-shop.example";

            // Immediate mode with the camera matrix places the text in the same camera space that
            // Initialize set up through ConfigureForMenuUsage.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, _camera.CameraMatrix);

            float messageScale = 0.95f;
            Color colorMessage = Color.Wheat;
            // The alpha shrinks as the transition moves away from zero. For example, a
            // TransitionPosition of 0.5 gives 0.5 × 255 = 127.5, which the byte cast truncates to
            // 127.
            colorMessage.A = (byte)((1.0f - TransitionPosition) * colorMessage.A);

            spriteBatch.DrawString(fontMenu, message, new Vector2(320, 260), colorMessage,
                0.0f, Vector2.Zero, messageScale, SpriteEffects.None, 0);

            spriteBatch.End();

            // The base draw runs after End, so the message batch is closed before the base draw
            // starts.
            base.Draw(gameTime);
        }
    }
}
