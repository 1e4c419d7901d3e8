/*
 * Builds the main menu and wires each entry's Selected event to a handler. Most handlers push
 * another screen onto the ScreenManager. The others call the Guide to show the marketplace,
 * compose a message or prompt for sign-in, and fall back to a message box when the player lacks
 * the needed privilege. Initialize sets the timers and LoadContent adds the bomb actor and menu
 * music. Update then drives the animation: it spawns a bomb sprite after a delay, emits fuse
 * particles while the screen is active, and drops the Buy entry once the game is no longer a
 * trial.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using FarseerGames.FarseerPhysics;
using GP.Audio;

namespace GP
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region Initialization

        /// <summary>
        /// Kept as a field so Update can find this exact instance in MenuEntries and remove it.
        /// </summary>
        MenuEntry _buyMenuEntry;

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen()
            :
            base("Gerbil Physics", true, false, 16, 6, -62)
        {
            _buyMenuEntry = new MenuEntry("Buy");
            _lineHeightAdjustment = -8;

            // Create our menu entries.
            MenuEntry playGameMenuEntry = new MenuEntry("Play");
            MenuEntry howToPlayMenuEntry = new MenuEntry("How To Play");
            MenuEntry speedRunsMenuEntry = new MenuEntry("Speed Runs");
            MenuEntry optionsMenuEntry = new MenuEntry("Help & Options");
            MenuEntry merchandiseMenuEntry = new MenuEntry("Gerbil Shoppin'");
            MenuEntry otherGamesMenuEntry = new MenuEntry("Other Games");
            MenuEntry tellAFriendMenuEntry = new MenuEntry("Tell Uh Friend");
            MenuEntry exitMenuEntry = new MenuEntry("Exit");

            // Hook up menu event handlers.
            playGameMenuEntry.Selected += SinglePlayerMenuEntrySelected;

            optionsMenuEntry.Selected += OptionsMenuEntrySelected;

            merchandiseMenuEntry.Selected += MerchandiseMenuEntrySelected;

            otherGamesMenuEntry.Selected += OtherGamesMenuEntrySelected;

            tellAFriendMenuEntry.Selected += TellAFriendMenuEntrySelected;

            _buyMenuEntry.Selected += BuyMenuEntrySelected;

            howToPlayMenuEntry.Selected += HowToPlayMenuEntrySelected;

            speedRunsMenuEntry.Selected += SpeedRunsMenuEntrySelected;

            // Exit is routed to the cancel handler, so choosing it leads to the same quit
            // confirmation as backing out.
            exitMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(merchandiseMenuEntry);
            MenuEntries.Add(otherGamesMenuEntry);
            MenuEntries.Add(tellAFriendMenuEntry);
            MenuEntries.Add(_buyMenuEntry);
            MenuEntries.Add(exitMenuEntry);

            // The top menu position comes from a shared value on Dashboard.
            _positionTopMenuItem = Dashboard.menuItemTopLeft_MainMenuScreen;
        }

        public override void Initialize()
        {
            base.Initialize();

            _camera.ConfigureForMenuUsage();
            // Timers are in seconds, since Update subtracts ElapsedGameTime in seconds. The fuse
            // therefore lasts 10000 seconds of active screen time. The bomb appears after 3 s,
            // fuse particles start at 3.5 s, and they then repeat every 0.25 s.
            _fuseTotal = 10000f;
            _fuseRemaining = _fuseTotal;
            _bombAppearanceTimer = 3f;
            _emitterTriggerTimer = 3.5f;
            _emitterTriggerDelay = 0.25f;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            _bombTexture = _screenManager.ContentManager.Load<Texture2D>("Content/Textures/Menus/BombArt");

            Ground actor;
            // Position and size are written as sums, here 1148 by 154 with a size of 88 by 120.
            actor = new Ground("Bomb", 1204 - 56, 146 + 8, 88, 120, false, false, true,
                1.0f, 0.2f,
               Color.White, Color.White, Color.White,
               PhysicsSimulator, this, this.ScreenManager, CollisionCategory.All, false);
            actor.Load(null);
            _actors.Add(actor);

            _screenManager.AudioManager.EnableSongsAndCheckTracks(PlaylistStyle.Menus);
        }

        public override void UnloadContent()
        {
            // Dispose runs before the base unload.
            Dispose();
            base.UnloadContent();
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Change the input handler to allow any player to use this menu
        /// </summary>
        /// <param name="input"></param>
        /// <param name="gameTime"></param>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            // Cleared on every call, so the InputState checks in the base class accept input from
            // any of the four players, not only whoever opened this menu.
            ControllingPlayer = null;

            base.HandleInput(input, gameTime);
        }
        /// <summary>
        /// Event handler for when the Play menu entry is selected.
        /// </summary>
        /// 
        private void SinglePlayerMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // ControllingPlayer is null here after HandleInput, so the new screen is not tied to
            // one player either.
            ScreenManager.AddScreen(new LevelsMenuScreen(), ControllingPlayer);
        }

        /// <summary>
        /// Event handler for when the Options menu entry is selected.
        /// </summary>
        private void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreen(), ControllingPlayer);
        }

        /// <summary>
        /// Event handler for when the Merchandise menu entry is selected.
        /// </summary>
        private void MerchandiseMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new MerchandiseMenuScreen(), ControllingPlayer);
        }

        /// <summary>
        /// Event handler for when the Credits menu entry is selected.
        /// </summary>
        private void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreditsMenuScreen(), ControllingPlayer);
        }

        private void TellAFriendMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            bool messageNeedsToBeSent = false;
            string message = string.Empty;

            // Both checks must pass: at least one gamer is signed in, and the player who pressed
            // is on Live with communication not Blocked.
            if ((Gamer.SignedInGamers.Count > 0) && (CanPlayerSendAMessage(e.PlayerIndex)))
            {
                message = "Hi, I'm playing GERBIL PHYSICS 2 and I thought you might like it too!  " +
                    "You can download a free trial from the dashboard.  Go to Game Marketplace -> Indie Games";
                // Set before the Guide check, so if the Guide is already open nothing is shown at
                // all and the sign-in box below is skipped.
                messageNeedsToBeSent = true;
                if (!Guide.IsVisible)
                {
                    try
                    {
                        Guide.ShowComposeMessage(e.PlayerIndex,
                            message,
                            null);
                    }
                    catch
                    {
                        // Any exception from the Guide is swallowed so the menu keeps running.
                        ;
                    }
                }
            }

            if (!messageNeedsToBeSent)
            {
                MessageBoxScreen mbs;
                message = "To send a message you will now be\nasked to sign in with an account\nthat allows messages to be sent.";
                mbs = new MessageBoxScreen(message);
                // Event handlers for each button response
                mbs.Accepted += ConfirmPlayerSignInMessageBoxAccepted;
                // Accepting the box opens the sign-in pane, after which the player can choose this
                // entry again.
                this.ScreenManager.AddScreen(mbs, e.PlayerIndex);
            }
        }

        /// <summary>
        /// Event handler for when the Other Games menu entry is selected.
        /// </summary>
        private void OtherGamesMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OtherGamesMenuScreen(), ControllingPlayer);
        }

        private void SpeedRunsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ;
        }

        private void HowToPlayMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new HowToPlayMenuScreen(), ControllingPlayer);
        }

        /// <summary>
        /// Confirm quit
        /// </summary>
        /// <param name="playerIndex"></param>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            MessageBoxScreen mbs;
            mbs = new MessageBoxScreen("Please Confirm\nAre you sure you really,\nreally want to leave?");
            // Event handlers for each button response
            mbs.Accepted += ConfirmExitMessageBoxAccepted;
            // Declining simply closes the box and leaves the main menu as it was.
            this.ScreenManager.AddScreen(mbs, playerIndex);
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            this.ScreenManager.Game.Exit();
        }

        /// <summary>
        /// Event handler for when the Buy menu entry is selected.
        /// </summary>
        private void BuyMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Check to see if the current gamer is able to buy.  If so purchase the game.
            // Otherwise show the sign in screen.
            string message = string.Empty;
            bool readyToPurchase = false;

            // Same pattern as Tell Uh Friend, but gated on the purchase privilege instead of
            // communication.
            if ((Gamer.SignedInGamers.Count > 0) && (CanPlayerBuyGame(e.PlayerIndex)))
            {
                message = "To unlock the full version, please purchase this game below.  \n"
                    + "Have Fun!";
                readyToPurchase = true;
                if (!Guide.IsVisible)
                {
                    try
                    {
                        Guide.ShowMarketplace(e.PlayerIndex);
                    }
                    catch
                    {
                        ;
                    }
                }
            }

            if (!readyToPurchase)
            {
                MessageBoxScreen mbs;
                message = "To unlock the full game you will now\nbe asked to sign in with an account\nthat allows purchases to be made.";
                mbs = new MessageBoxScreen(message);
                // Event handlers for each button response
                mbs.Accepted += ConfirmPlayerSignInMessageBoxAccepted;
                this.ScreenManager.AddScreen(mbs, e.PlayerIndex);
            }
        }

        /// <summary>
        /// Event handler for when the user selects ok on the sign in
        /// message box.
        /// </summary>
        void ConfirmPlayerSignInMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            try
            {
                // 1 sign in pane, local profiles allowed
                Guide.ShowSignIn(1, false);
            }
            catch
            {
                ;
            }
        }

        public static bool CanPlayerBuyGame(PlayerIndex player)
        {
            bool readyToPurchase = false;
            SignedInGamer signedInGamer;

            // Indexing by PlayerIndex yields null when no gamer is signed in on that controller.
            // That case, a gamer who is not on Live, and a denied purchase privilege all return
            // false.
            signedInGamer = Gamer.SignedInGamers[player];
            if (signedInGamer != null)
            {
                if (signedInGamer.IsSignedInToLive)
                {
                    readyToPurchase = signedInGamer.Privileges.AllowPurchaseContent;
                }
            }

            return readyToPurchase;
        }

        public static bool CanPlayerSendAMessage(PlayerIndex player)
        {
            bool readyToSendMessage = false;
            SignedInGamer signedInGamer;

            signedInGamer = Gamer.SignedInGamers[player];
            if (signedInGamer != null)
            {
                if (signedInGamer.IsSignedInToLive)
                {
                    // Any setting other than Blocked counts as allowed.
                    if (signedInGamer.Privileges.AllowCommunication != GamerPrivilegeSetting.Blocked)
                    {
                        // unblocked and one or both of friends/everyone privileges are allow or friends only
                        readyToSendMessage = true;
                    }
                    else
                    {
                        // communication is blocked - player must share information to limit access
                        readyToSendMessage = false;
                    }
                }
            }

            return readyToSendMessage;
        }

        public static string GetPlayerName(PlayerIndex player)
        {
            bool found = false;
            string gamerTag = string.Empty;
            SignedInGamer signedInGamer;

            if (Gamer.SignedInGamers.Count > 0)
            {
                // Scans every signed-in gamer for a matching controller. If none matches, the
                // fixed fallback text is returned.
                for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                {
                    signedInGamer = Gamer.SignedInGamers[i];
                    if (signedInGamer.PlayerIndex == player)
                    {
                        gamerTag = signedInGamer.Gamertag;
                        found = true;
                    }
                }
            }

            if (found)
            {
                return gamerTag;
            }
            else
            {
                return "Not Signed In";
            }
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        #endregion

        #region Update

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Base Update runs before this screen's own timers.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Remove the buy entry once the game is no longer a trial.
            if (Guide.IsTrialMode == false)
            {
                // Checked every frame. Once the entry is gone IndexOf returns -1, so repeated
                // calls do nothing.
                int index = MenuEntries.IndexOf(_buyMenuEntry);
                if (index != -1)
                {
                    MenuEntries.RemoveAt(index);
                }
            }

            // Check for the bomb
            _bombAppearanceTimer -= elapsedTime;
            // This bomb timer keeps counting even while another screen covers this one.
            if (_bombAppearanceTimer < 0f)
            {
                Sprite bombSprite;
                bombSprite = new Sprite("bomb", ExpressionState.None, 1165, 135, 0.55f, this, _screenManager);
                bombSprite.Load(_bombTexture, null, AppearanceType.Bounce);
                bombSprite.IsVisible = true;
                _actorsForeground.Add(bombSprite);
                // Stop bomb test
                _bombAppearanceTimer = float.MaxValue;

                _audioManager.PlaySound(SoundItemID.BombPlace, 0.6f, 0f, 0.7f);
            }
            
            // Create the effects
            if (!coveredByOtherScreen && !otherScreenHasFocus && (_screenManager.IsGamePaused == false))
            {
                _fuseRemaining -= elapsedTime;
                _emitterTriggerTimer -= elapsedTime;

                // Emission stops once less than 0.8 s of fuse remains.
                if ((_fuseRemaining >= 0.8f) && (_emitterTriggerTimer <= 0f))
                {
                    Vector2 position;
                    Vector2 staticValueAdjust;
                    float fuseLengthPercentageRemaining;
                    float progress;

                    position = Vector2.Zero;
                    fuseLengthPercentageRemaining = _fuseRemaining / _fuseTotal;
                    // For example, at the start the remaining fraction is 1 and progress is 0.
                    // That puts X at 37, and the final point is (1196, 108 + 13 × curve(0)). As
                    // the fuse burns, X slides toward 0 while the curve shapes Y.
                    progress = 1f - (_fuseRemaining / _fuseTotal);

                    position.Y = _screenManager.CurveFuse.Evaluate(progress) * 13;
                    position.X = fuseLengthPercentageRemaining * 37;
                    staticValueAdjust = new Vector2(-1, 22);

                    Vector2 newPosition = new Vector2(1160, 86) + position + staticValueAdjust;
                    _screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.Fuse_01, newPosition);
                    // The reset to the delay gives about four particles per second while the fuse
                    // is emitting.
                    _emitterTriggerTimer = _emitterTriggerDelay;
                }
            }


        }
        #endregion
        #region Fuse Members
        /// <summary>
        /// Loaded in LoadContent and used for the bomb sprite that Update spawns.
        /// </summary>
        Texture2D _bombTexture;
        /// <summary>
        /// Seconds until the bomb sprite appears. Set to float.MaxValue once it has been spawned.
        /// </summary>
        float _bombAppearanceTimer;
        /// <summary>
        /// Seconds of fuse left. Divided by _fuseTotal, it places the spark along the fuse.
        /// </summary>
        float _fuseRemaining;
        float _fuseTotal;
        /// <summary>
        /// Counts down to the next particle emission. Each emission resets it to
        /// _emitterTriggerDelay.
        /// </summary>
        float _emitterTriggerTimer;
        float _emitterTriggerDelay;
        #endregion
    }
}
