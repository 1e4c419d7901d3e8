using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using GP.Audio;

namespace GP
{
    /// <summary>
    /// Carries the controller that triggered a menu action, so follow-up screens answer to that
    /// player.
    /// </summary>
    class PlayerIndexEventArgs : EventArgs
    {
        private PlayerIndex playerIndex;

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }


    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        NetworkSession _networkSession;

        MenuEntry _effectsVolumeMenuEntry;
        MenuEntry _musicVolumeMenuEntry;

        /// <summary>
        /// Kept as a field so LoadContent can find it and remove it when the next site cannot be
        /// entered.
        /// </summary>
        MenuEntry _skipSiteMenuEntry = new MenuEntry("Skip to Next Site");
        


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="networkSession">network session</param>
        /// <param name="pauseMenuTitle">Pause Menu title</param>
        public PauseMenuScreen(NetworkSession networkSession, string pauseMenuTitle)
            : base(pauseMenuTitle, false)
        {
            _networkSession = networkSession;
            _lineHeightAdjustment = -8f;
            // A popup lets the gameplay screen underneath keep drawing, and Draw dims it.
            IsPopup = true;

			// Create our menu entries.
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume");
            MenuEntry restartSiteMenuEntry = new MenuEntry("Restart Site");

            _effectsVolumeMenuEntry = new MenuEntry("Effects Volume");
            _musicVolumeMenuEntry = new MenuEntry("Music Volume");

			MenuEntry tellAFriendMenuEntry =  new MenuEntry("Tell Uh Friend");
            MenuEntry endGameMenuEntry = new MenuEntry("Quit to Site Selection");
            
            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += ResumeSiteMenuEntrySelected;
            restartSiteMenuEntry.Selected += RestartSiteMenuEntrySelected;
            endGameMenuEntry.Selected += QuitGameMenuEntrySelected;
            tellAFriendMenuEntry.Selected +=TellAFriendMenuEntrySelected;

            _effectsVolumeMenuEntry.Selected += EffectsVolumeMenuEntrySelected;
            _musicVolumeMenuEntry.Selected += MusicVolumeMenuEntrySelected;
            _skipSiteMenuEntry.Selected += SkipSiteMenuEntrySelected;

			// Add entries to the menu.
			MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(restartSiteMenuEntry);

            // Entries appear in the order they are added. LoadContent may remove this one, which
            // moves the entries below it up by one.
            MenuEntries.Add(_skipSiteMenuEntry);

            MenuEntries.Add(_effectsVolumeMenuEntry);
            MenuEntries.Add(_musicVolumeMenuEntry);

            MenuEntries.Add(tellAFriendMenuEntry);
            MenuEntries.Add(endGameMenuEntry);

            _positionTopMenuItem = Dashboard.menuItemTopLeft_PauseMenuScreen;
        }


        /// <summary>
        /// Event handler for when the Resume Game menu entry is selected.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">player index event args</param>
        void ResumeSiteMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Behaves exactly like pressing cancel on the menu.
            OnCancel(e.PlayerIndex);
        }



        /// <summary>
        /// Event handler for when the Restart Site menu entry is selected
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">player index event args</param>
        void RestartSiteMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // With no current level number, restart does nothing.
            if (ScreenManager.LevelRepository.CurrentLevelNumber != null)
            {
                int levelNumber = ScreenManager.LevelRepository.CurrentLevelNumber.Value;

                LoadingScreen.Load(ScreenManager, false, e.PlayerIndex,
                    new GameplayScreen(levelNumber));
            }
        }




        /// <summary>
        /// Event handler for when the Skip Site menu entry is selected
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">player index event args</param>
        void SkipSiteMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Defaults to 1 when there is no current level, and it stays 1 on the last level. For
            // example, with 60 levels, skipping from level 60 targets level 1.
            int nextLevelNumber = 1;
            if (ScreenManager.LevelRepository.CurrentLevelNumber != null)
            {
                int levelNumber = ScreenManager.LevelRepository.CurrentLevelNumber.Value;

                //IMPORTANT - If we ever re-order levels, then we are going to have to do it a different way!!!
                if (levelNumber < ScreenManager.LevelRepository.LevelCount)
                    nextLevelNumber = levelNumber + 1;
            }

            // The check uses the target level: skipping from level 40 targets 41, so the trial
            // popup is shown instead of loading.
            if (Guide.IsTrialMode && nextLevelNumber > 40)
            {
                // trial mode message box... only first-40 playable...
                _screenManager.TrialModeExpiredPopupDisplay(e.PlayerIndex);
                return;
            }

            LoadingScreen.Load(ScreenManager, false, e.PlayerIndex,
              new GameplayScreen(nextLevelNumber));

        }



        /// <summary>
        /// Event handler for when the tell uh friend menu entry is selected
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">player index event args</param>
        void TellAFriendMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // This flag means a compose attempt was allowed. It stays true even when the Guide is
            // already open or the call throws. The sign-in box appears only when nobody is signed
            // in or the player cannot send messages.
            bool successfulShowComposeMessage = false;
            if (SignedInGamer.SignedInGamers.Count > 0)
            {
                // Can the current signed in user send a message?
                if (MainMenuScreen.CanPlayerSendAMessage(e.PlayerIndex))
                {
                    successfulShowComposeMessage = true;
                    // Nothing is shown while the Guide is open. Any exception from the call is
                    // swallowed, and no message box follows in that case.
                    if (!Guide.IsVisible)
                    {
                        try
                        {
                            // Show the compose message prompt
                            Guide.ShowComposeMessage(e.PlayerIndex, "Hi, I'm playing GERBIL PHYSICS 2 and I thought you might like it too!  You can download a free trial from the dashboard.  Go to Game Marketplace -> Indie Games", null);
                        }
                        catch { }
                    }
                }
            }
            
            if (!successfulShowComposeMessage)
            {
                // Cannot send a message using the current signed in user
                // Prompt the user with a message box to sign in
                // on a device that is able to send a message
                // NOTE: This check is necessary because user are able to
                // switch profiles while still being signed in
                MessageBoxScreen messageBoxScreen = new MessageBoxScreen("To send a message you will now be\nasked to sign in with an account\nthat allows messages to be sent.");
                messageBoxScreen.Accepted += ConfirmPlayerSignInMessageBoxAccepted;
                this.ScreenManager.AddScreen(messageBoxScreen, e.PlayerIndex);
            }
        }


        /// <summary>
        /// Event handler for when the signed-in user selects accept on the 
        /// loads sign in prompt
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">player index event args</param>
        void ConfirmPlayerSignInMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            try
            {
                // Opens a single sign-in pane that allows offline profiles (onlineOnly false).
                // Errors are swallowed so the pause menu stays usable.
                Guide.ShowSignIn(1, false);
            }
            catch { }
        }




        /// <summary>
        /// MusicVolume Up
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">player index eventargs</param>
        void MusicVolumeMenuEntrySelected(object sender, EventArgs e)
        {
            // Each press adds 10. The label then reads the value back from the audio manager, so
            // it always shows what the manager holds.
            _audioManager.MusicVolume += 10;
            SetMenuEntryText();
        }
        /// <summary>
        /// EffectsVolume Up
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">player index eventargs</param>
        void EffectsVolumeMenuEntrySelected(object sender, EventArgs e)
        {
            _audioManager.EffectsVolume += 10;
            // Plays a sample explosion so the player hears the new effects level.
            _audioManager.PlaySound(SoundItemID.Explosion, 1.0f, 0.0f, 0.0f);
            SetMenuEntryText();
        }
        /// <summary>
        ///SetMenuEntryText for volume
        /// </summary>
        void SetMenuEntryText()
        {
            // Example label: "Effects Volume: 70 %".
            _effectsVolumeMenuEntry.Text = String.Format("Effects Volume: {0} %", _audioManager.EffectsVolume);
            _musicVolumeMenuEntry.Text = String.Format("Music Volume: {0} %", _audioManager.MusicVolume);
        }


        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">player index event args</param>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen("Please Confirm");

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            // The confirm box is bound to ControllingPlayer, not to the player index in the event.
            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }


        /// <summary>
        /// Event handler for when the user selects Ok on the Pause Menu.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">player index event args</param>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
		{
			// Screens are listed bottom to top, so the level list opens over the main menu, which
			// sits over the background.
			LoadingScreen.Load(ScreenManager, false, null,
			                   new BackgroundScreen(),
			                   new MainMenuScreen(),
                               new LevelsMenuScreen());
        }




        /// <summary>
        /// Draws the pause menu screen.  This darkens down the gameplay screen
        /// that is underneath us.
        /// </summary>
        /// <param name="gameTime">game time</param>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            base.Draw(gameTime);
        }



        /// <summary>
        /// LoadContent
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            // We pause the game as expected, but, our IsGamePaused flag and
            // IsActive flag in the gameplay class are not shared.  So, we set
            // the flag manually also!  We do have to do this, because otherwise
            // our intentional unpausing via Game.Exiting will still update the
            // game and holdActionPosition will reset because the flow was set
            // to down.
            ScreenManager.IsGamePaused = true;


            //Don't let them skip to the next site when on the last site
            if (ScreenManager.LevelRepository.CurrentLevelNumber != null)
            {
                int levelNumber = ScreenManager.LevelRepository.CurrentLevelNumber.Value;
                int nextLevelNumber = levelNumber + 1;

                // On the last level the skip entry is always removed. On other levels it is
                // removed only when the next level is locked.
                if (levelNumber == ScreenManager.LevelRepository.LevelCount)
                {
                     // IndexOf guards against removing an entry that is already gone, since
                     // RemoveAt(-1) throws.
                     int menuItemIndex = MenuEntries.IndexOf(_skipSiteMenuEntry);
                     if (menuItemIndex != -1)
                     {
                         MenuEntries.RemoveAt(menuItemIndex);
                     }
                }
                else
                {
                    if (ScreenManager.LevelRepository.GetLevelStatus(nextLevelNumber) == LevelCompletionStatus.Locked)
                    {
                        int menuItemIndex = MenuEntries.IndexOf(_skipSiteMenuEntry);
                        if (menuItemIndex != -1)
                        {
                            MenuEntries.RemoveAt(menuItemIndex);
                        }
                    }
                }
            }


            // Fills the volume labels with their current values before the first draw. The
            // constructor texts have no numbers.
            SetMenuEntryText();

        }



        /// <summary>
        /// This must exactly mirror GameplayScreen.Update()
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="otherScreenHasFocus"></param>
        /// <param name="coveredByOtherScreen"></param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Set again on every frame so the flag stays true for as long as the popup is open.
            ScreenManager.IsGamePaused = true;
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }




        /// <summary>
        /// UnloadContent
        /// </summary>
        public override void UnloadContent()
        {
            base.UnloadContent();

            // Cleared on unload so gameplay resumes once the popup leaves, whether through resume
            // or through loading another screen.
            ScreenManager.IsGamePaused = false;
        }
    }
}
