/*
 * Shows a paged grid of level buttons, five per row and ten per page, followed by a Back entry,
 * and starts gameplay for any level that is not locked. LoadContent builds the entries from the
 * level repository and loads thumbnails through a private content manager that UnloadContent
 * releases. It also sets up the textures, mascot sprites, a message block and the background
 * panels. HandleInput moves _selectedEntry through the grid, Update picks the one visible mascot
 * from that selection, and Draw renders only the page holding it via GetStartAndEndLevelsToDraw.
 * Back is added after the level entries, so the navigation and paging arithmetic treats index
 * MenuEntries.Count - 1 as Back.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics;
using GP.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GP
{
    /// <summary>
    /// The Level menu screen is similar to the Main Menu screen
    /// </summary>
    internal class LevelsMenuScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// Level status textures, loaded from the screen manager's shared content manager in
        /// LoadContent.
        /// </summary>
        public Texture2D LevelLockedTexture { get; set; }
        public Texture2D LevelUnlockedTexture { get; set; }
        public Texture2D LevelCompletedTexture { get; set; }

        //level thumb/panels
        public Texture2D MascotVeryEasyTexture { get; set; }
        public Texture2D MascotEasyTexture { get; set; }
        public Texture2D MascotMediumTexture { get; set; }
        public Texture2D MascotHardTexture { get; set; }
        public Texture2D MascotVeryHardTexture { get; set; }
        public Texture2D MascotWizardTexture { get; set; }

        //up/down scroll arrow buttons
        public Texture2D ScrollArrowUp { get; set; }
        public Texture2D ScrollArrowDown { get; set; }

        //panel borders
        public Texture2D LevelPanelBorderSmall { get; set; }
        public Texture2D LevelPanelBorderSmallSelected { get; set; }
        public Texture2D LevelPanelBorderLarge { get; set; }

        /// <summary>
        /// Taken from ScreenManager in LoadContent. It supplies the level list, each level's status
        /// and display text, medal totals, the all-gold flag and the last level played.
        /// </summary>
        LevelRepository _levelRepository;

        /// <summary>
        /// Private content manager used only for level thumbnails, so UnloadContent can release
        /// them on their own.
        /// </summary>
        ContentManager _localContentManager;

        /// <summary>
        /// Set only when the game is neither in trial mode nor all-gold, to build the medal message
        /// text.
        /// </summary>
        private int _medalCount;
        private string _medalCountString;

        /// <summary>
        /// Top-left corner of the level grid. Draw offsets each entry from it by column and row.
        /// </summary>
        protected Vector2 _positionTopLevelMenuItem;

        /// <summary>
        /// Appended after every level entry, so it ends up at index MenuEntries.Count - 1.
        /// </summary>
        MenuEntry _backMenuEntry = new MenuEntry("Back");

        /// <summary>
        /// All six mascots share one screen position; Update leaves exactly one of them visible.
        /// </summary>
        Sprite _mascotVeryEasy, _mascotEasy, _mascotMedium, _mascotHard, _mascotVeryHard, _mascotWizard;

        //GUI buttons to let you scroll by clicking
        List<GUIControl> _gUIControls;
        /// <summary>
        /// Scroll arrow controls. Draw switches each one on only when the current page has levels
        /// before or after it.
        /// </summary>
        GUIControl _gUIScrollBarUp, _gUIScrollBarDown;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public LevelsMenuScreen() : base("Gerbil Sites", true, 6)
        {
            // The base menu position and the separate level-grid position both come from Dashboard
            // layout values.
            _positionTopMenuItem = Dashboard.menuItemTopLeft_LevelsMenuScreen;
            _positionTopLevelMenuItem = Dashboard.menuItemTopLeft_LevelsMenuScreenLevels;
        }

        void SinglePlayerMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            int levelNum;
            // The level number is read from the entry that raised the event, so this one handler
            // serves every level button.
            levelNum = ((MenuEntry)sender).Level;

            // Any status other than Locked lets the level load.
            if (_levelRepository.GetLevelStatus(levelNum) != LevelCompletionStatus.Locked)
            {
                LoadingScreen.Load(ScreenManager, false, e.PlayerIndex,
                    new GameplayScreen(levelNum));
            }
            else
            {
                // For a locked level, an error sound plays and the repository's status text for
                // that level floats in red at a fixed point; nothing loads.
                _audioManager.PlaySound(Audio.SoundItemID.MenuError, 1f, 0, 0);

                string message = _levelRepository.GetLevelStatusDisplayString(levelNum);

                //create the effect
                _screenManager.EffectsManager.CreateEffectGeneric_Stationary(new Vector2(750f, 370f), message, Color.Red, 0.8f);
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // The camera is set up for menus and both effect managers are cleared, so effects left
            // from an earlier screen do not keep drawing here.
            _camera.ConfigureForMenuUsage();

            _screenManager.EffectsManager.DeleteAllEffects();
            _screenManager.EffectsManagerMenus.DeleteAllEffects();
        }

        /// <summary>
        /// Load graphics content for the menu.
        /// </summary>
        public override void LoadContent()
        {
            _levelRepository = ScreenManager.LevelRepository;

            // Create our own content manager
            _localContentManager = new ContentManager(Game1.GameServices);

            //level buttons
            int i = 0;
            // i runs from 1 to N alongside the level list. The entry's label and level number are
            // i, and its thumbnail name is LevelList[i - 1]. The final list item is skipped, so
            // with 31 names only levels 1 to 30 get entries.
            foreach (string levelName in _levelRepository.LevelList)
            {
                i++;
                if (i != _levelRepository.LevelList.Count) //we don't want to add the trial level
                {
                    LevelMenuEntry levelMenuEntry = new LevelMenuEntry(i.ToString(), i, true);
                    levelMenuEntry.Selected += SinglePlayerMenuEntrySelected;
                    string contentLevelThumbName = "Content/Textures/Thumbnails/" + _levelRepository.LevelList[i-1];
                    // A missing or unloadable thumbnail is not fatal; the entry is loaded with a
                    // null texture instead.
                    try
                    {
                        levelMenuEntry.Load(this, _localContentManager.Load<Texture2D>(contentLevelThumbName));
                    }
                    catch (Exception)
                    {
                        levelMenuEntry.Load(this, null);
                    }
                    _menuEntries.Add(levelMenuEntry);
                }
            }


            // Back reuses OnCancel. Adding it last makes it the final index that the navigation
            // and paging code treat as Back.
            _backMenuEntry.Selected += OnCancel;
            _menuEntries.Add(_backMenuEntry);

            //level status textures
            LevelLockedTexture = ScreenManager.ContentManager.Load<Texture2D>("Content/Textures/Menus/level_locked");
            LevelUnlockedTexture = ScreenManager.ContentManager.Load<Texture2D>("Content/Textures/Menus/level_unlocked");
            LevelCompletedTexture = ScreenManager.ContentManager.Load<Texture2D>("Content/Textures/Menus/level_completed");

            //mascot textures
            MascotVeryEasyTexture = ScreenManager.ContentManager.Load<Texture2D>("Content/Textures/Menus/MascotTutorial");
            MascotEasyTexture = ScreenManager.ContentManager.Load<Texture2D>("Content/Textures/Menus/MascotAll");
            MascotMediumTexture = ScreenManager.ContentManager.Load<Texture2D>("Content/Textures/Menus/MascotBronze");
            MascotHardTexture = ScreenManager.ContentManager.Load<Texture2D>("Content/Textures/Menus/MascotSilver");
            MascotVeryHardTexture = ScreenManager.ContentManager.Load<Texture2D>("Content/Textures/Menus/MascotGold");
            MascotWizardTexture = ScreenManager.ContentManager.Load<Texture2D>("Content/Textures/Menus/MascotWizard");

            //scroll arrows
            ScrollArrowUp = ScreenManager.ContentManager.Load<Texture2D>("Content/Textures/Menus/scroll_arrow_up");
            ScrollArrowDown = ScreenManager.ContentManager.Load<Texture2D>("Content/Textures/Menus/scroll_arrow_down");

            //panel borders
            LevelPanelBorderSmall = ScreenManager.ContentManager.Load<Texture2D>("Content/Textures/Menus/menu_panel_border_small");
            LevelPanelBorderSmallSelected = ScreenManager.ContentManager.Load<Texture2D>("Content/Textures/Menus/menu_panel_border_small_sel");
            LevelPanelBorderLarge = ScreenManager.ContentManager.Load<Texture2D>("Content/Textures/Menus/menu_panel_border_large");


            base.LoadContent();

            //mascot/medal display
            //bottom left corner
            Vector2 spritePosMedal = new Vector2(145f, 380f);
            // The six sprites share position, scale and opacity; only their visibility differs,
            // and Update sets it each frame.
            float opacity = 0.6f;
            float scale = 0.72f;
            _mascotVeryEasy = new Sprite("mascot very easy", spritePosMedal.X, spritePosMedal.Y, scale, this, _screenManager);
            _mascotVeryEasy.Load(MascotVeryEasyTexture, null, AppearanceType.SimpleFade, opacity);
            _mascotEasy = new Sprite("mascot easy", spritePosMedal.X, spritePosMedal.Y, scale, this, _screenManager);
            _mascotEasy.Load(MascotEasyTexture, null, AppearanceType.SimpleFade, opacity);
            _mascotMedium = new Sprite("mascot med", spritePosMedal.X, spritePosMedal.Y, scale, this, _screenManager);
            _mascotMedium.Load(MascotMediumTexture, null, AppearanceType.SimpleFade, opacity);
            _mascotHard = new Sprite("mascot hard", spritePosMedal.X, spritePosMedal.Y, scale, this, _screenManager);
            _mascotHard.Load(MascotHardTexture, null, AppearanceType.SimpleFade, opacity);
            _mascotVeryHard = new Sprite("mascot vhard", spritePosMedal.X, spritePosMedal.Y, scale, this, _screenManager);
            _mascotVeryHard.Load(MascotVeryHardTexture, null, AppearanceType.SimpleFade, opacity);
            _mascotWizard = new Sprite("mascot wizard", spritePosMedal.X, spritePosMedal.Y, scale, this, _screenManager);
            _mascotWizard.Load(MascotWizardTexture, null, AppearanceType.SimpleFade, opacity);

            // Exactly one message block is added. Trial mode takes priority, then the all-gold
            // message, and otherwise the medal total. It goes in at index 0 of _actors, ahead of
            // the panels appended afterwards.
            if (Guide.IsTrialMode)
            {
                PlainBlock trialModeBlock = new PlainBlock("trialMode", 400f, -400f, PhysicsSimulator, this, _screenManager, 
                    "Trial Mode: Progress not saved", 0.82f, CollisionCategory.Cat2, false);
                trialModeBlock.Load(null, null);
                _actors.Insert(0, trialModeBlock);
            }
            else if (_levelRepository.GetLevelsPerfectlyCompleteFlag())
            {
                PlainBlock perfectMessageBlock = new PlainBlock("perfect", 370f, -400f, PhysicsSimulator, this, _screenManager,
                    "Gerbil Wizard! All Levels Gold!", 0.82f, CollisionCategory.Cat2, false);
                perfectMessageBlock.Load(null, null);
                _actors.Insert(0, perfectMessageBlock);
            }
            else
            {
                _medalCount = _levelRepository.GetMedalCount();
                _medalCountString = "Total Medals Gained: " + _medalCount;
                PlainBlock medalMessageBlock = new PlainBlock("medals", 400f, -400f, PhysicsSimulator, this, _screenManager,
                    _medalCountString, 0.82f, CollisionCategory.Cat2, false);
                medalMessageBlock.Load(null, null);
                _actors.Insert(0, medalMessageBlock);
            }

            //premade levels panel
            Ground groundPanel = new Ground("GroundPanelLeft", 394, 494, 640, 400,
                false, false, true, 1f, 0.2f, Color.White, Color.White, Color.White, PhysicsSimulator, this, ScreenManager, CollisionCategory.All, false);
            // The left and right background panels are appended after the message block.
            groundPanel.Load(null, null);
            _actors.Add(groundPanel);

            groundPanel = new Ground("GroundPanelRight", 972, 464, 478, 400,
                false, false, true, 1f, 0.2f, Color.White, Color.White, Color.White, PhysicsSimulator, this, ScreenManager, CollisionCategory.All, false);
            groundPanel.Load(null, null);
            _actors.Add(groundPanel);

            // The selection starts on the last level played and is clamped to the level entries. A
            // stored 0 gives -1 and is raised to 0, and anything at or past Back's index is pulled
            // down to the last level at Count - 2.
            _selectedEntry = _levelRepository.LevelLastPlayed - 1;

            if (_selectedEntry < 0)
                _selectedEntry = 0;

            if (_selectedEntry >= MenuEntries.Count - 1)
                _selectedEntry = MenuEntries.Count - 2;

            // Create and initialize the list of touch controls.
            _gUIControls = new List<GUIControl>(4);

            // Each scroll control is loaded with its Dashboard area, arrow texture and the screen
            // manager's bounce curve; Draw later toggles its IsActive.
            _gUIScrollBarUp = new GUIControl();
            _gUIScrollBarUp.Load(Dashboard.levelsMenu_ScrollbarTop, ScrollArrowUp, ScreenManager.CurveBounceWindow);
            _gUIControls.Add(_gUIScrollBarUp);

            _gUIScrollBarDown = new GUIControl();
            _gUIScrollBarDown.Load(Dashboard.levelsMenu_ScrollbarBottom, ScrollArrowDown, ScreenManager.CurveBounceWindow);
            _gUIControls.Add(_gUIScrollBarDown);

        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Read the time elapsed since the last update
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The base update runs first, then the scroll controls advance by the elapsed seconds.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            foreach (GUIControl control in _gUIControls)
                control.Update(elapsedTime);

            SetAllMascotsInvisible();
            // Ten entries per tier. Indices 0-9 show the easy mascot, 10-19 medium, 20-29 hard,
            // and 30 or more very hard; Back on a long list lands in that last tier.
            int level = _selectedEntry / 10;
            if (level > 3)
                level = 3;

            if (level == 0)
                _mascotEasy.IsVisible = true;
            else if (level == 1)
                _mascotMedium.IsVisible = true;
            else if (level == 2)
                _mascotHard.IsVisible = true;
            else if (level == 3)
                _mascotVeryHard.IsVisible = true;

            // Later checks override earlier ones: the first three entries show the very-easy
            // mascot, and the all-gold flag replaces any choice with the wizard. Example: entry 2
            // gives tier 0 (easy), then switches to very easy.
            if (_selectedEntry <= 2)
            {
                SetAllMascotsInvisible();
                _mascotVeryEasy.IsVisible = true;
            }

            if (_levelRepository.GetLevelsPerfectlyCompleteFlag())
            {
                SetAllMascotsInvisible();
                _mascotWizard.IsVisible = true;
            }

            // All six sprites are updated every frame, visible or not.
            _mascotVeryEasy.Update(elapsedTime);
            _mascotEasy.Update(elapsedTime);
            _mascotMedium.Update(elapsedTime);
            _mascotHard.Update(elapsedTime);
            _mascotVeryHard.Update(elapsedTime);
            _mascotWizard.Update(elapsedTime);
        }

        void SetAllMascotsInvisible()
        {
            _mascotVeryEasy.IsVisible = false;
            _mascotEasy.IsVisible = false;
            _mascotMedium.IsVisible = false;
            _mascotHard.IsVisible = false;
            _mascotVeryHard.IsVisible = false;
            _mascotWizard.IsVisible = false;
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            // Cleared on each call; each branch below stores the player index that its input check
            // reports.
            ControllingPlayer = null;

            // The direction checks are independent ifs, so several inputs in one call all apply,
            // in the order up, down, left, right.
            PlayerIndex playerIndex;
            // Move to the previous menu entry?
            if (input.IsMenuUp(ControllingPlayer, out playerIndex))
            {
                ControllingPlayer = playerIndex;
                // Up moves one row of five. From Back it goes to the last level, and moving above
                // the first row wraps to Back. With 30 levels (Count 31), entry 12 goes to 7 and
                // entry 3 goes to Back at 30.
                if (_selectedEntry == MenuEntries.Count - 1)
                    _selectedEntry = MenuEntries.Count - 2;
                else
                {
                    _selectedEntry -= 5;
                    if (_selectedEntry < 0)
                        _selectedEntry = MenuEntries.Count - 1;
                }
                _audioManager.PlaySound(Audio.SoundItemID.MenuMove, 1f, 0, 0);
            }

            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer, out playerIndex))
            {
                ControllingPlayer = playerIndex;
                // Down goes from the last level to Back and from Back to the first entry;
                // otherwise it moves one row down, clamped at Back. With Count 31, entry 24 goes
                // to 29, but 27 gives 32 and is clamped to 30.
                if (_selectedEntry == MenuEntries.Count - 2)
                    _selectedEntry = MenuEntries.Count - 1;
                else if (_selectedEntry == MenuEntries.Count - 1)
                    _selectedEntry = 0;
                else
                {
                    _selectedEntry += 5;
                    if (_selectedEntry >= MenuEntries.Count - 1)
                        _selectedEntry = MenuEntries.Count - 1;
                }
                _audioManager.PlaySound(Audio.SoundItemID.MenuMove, 1f, 0, 0);
            }

            // detect left input
            if (input.IsMenuLeft(ControllingPlayer, out playerIndex))
            {
                ControllingPlayer = playerIndex;
                // Left and right step by one through every entry, Back included, and wrap at both
                // ends.
                _selectedEntry--;
                if (_selectedEntry < 0)
                    _selectedEntry = MenuEntries.Count - 1;
                _audioManager.PlaySound(Audio.SoundItemID.MenuMove, 1f, 0, 0);
            }

            // detect right input
            if (input.IsMenuRight(ControllingPlayer, out playerIndex))
            {
                ControllingPlayer = playerIndex;
                _selectedEntry++;
                if (_selectedEntry >= MenuEntries.Count)
                    _selectedEntry = 0;
                _audioManager.PlaySound(Audio.SoundItemID.MenuMove, 1f, 0, 0);
            }

            // Accept or cancel the menu?
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                ControllingPlayer = playerIndex;
                // Select wins over cancel in the same call, because cancel is only checked in the
                // else branch.
                OnSelectEntry(_selectedEntry, playerIndex);
                _audioManager.PlaySound(Audio.SoundItemID.MenuSelect, 1f, 0, 0);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                ControllingPlayer = playerIndex;
                _audioManager.PlaySound(Audio.SoundItemID.MenuCancel, 1f, 0, 0);
                OnCancel(playerIndex);
            }

        }


        /// <summary>
        /// Draws the level menu screen, then calls base.Draw so the base
        /// class draws its own content.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Read the time elapsed since the last update
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Get the sprite batch and info
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont spriteFont = ScreenManager.SpriteFonts.MenuSpriteFont;


            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            //Draw the panel
            Color panelFadeColor = Dashboard.levelsMenu_BigPanelColor;
            // Panel alpha fades with the transition: at TransitionPosition 0 it keeps the
            // Dashboard alpha, and at 1 it is fully transparent. The border uses TransitionAlpha
            // directly.
            panelFadeColor.A = (byte)((1f - TransitionPosition) * Dashboard.levelsMenu_BigPanelColor.A);
            spriteBatch.Draw(ScreenManager.blankTexture, Dashboard.levelsMenu_PanelRect, panelFadeColor);
            Color borderColorFade = Color.White;
            borderColorFade.A = TransitionAlpha;
            spriteBatch.Draw(LevelPanelBorderLarge, Dashboard.levelsMenu_PanelBorderTopLeft, borderColorFade);

            int startLevel = 0;
            int endLevel = 0;

            bool scrollArrowTopRequired = false;
            bool scrollArrowBottomRequired = false;

            // Only the page containing the selection is drawn, and the returned flags decide which
            // scroll arrows are active.
            GetStartAndEndLevelsToDraw(out startLevel, out endLevel, out scrollArrowTopRequired, out scrollArrowBottomRequired);

            if (scrollArrowTopRequired)
                _gUIScrollBarUp.IsActive = true;
            else
                _gUIScrollBarUp.IsActive = false;

            if (scrollArrowBottomRequired)
                _gUIScrollBarDown.IsActive = true;
            else
                _gUIScrollBarDown.IsActive = false;

            // Update and draw all of our touch controls
            foreach (GUIControl control in _gUIControls)
                control.Draw(spriteBatch, 1f - TransitionPosition);

            // Stays false when no visible level entry is drawn as selected, for example when Back
            // is selected; the label drawn below relies on this.
            bool drewOneSelected = false;

            //the menu entries
            for (int i = startLevel; i < endLevel; i++)
            {
                // Only LevelMenuEntry items are drawn. Back's index is never reached, because
                // endLevel is capped below it.
                if (MenuEntries[i] is LevelMenuEntry)
                {
                    LevelMenuEntry levelMenuEntry = (LevelMenuEntry)MenuEntries[i];
                    
                    // Calc positions and scaling
                    bool isSelected = IsActive && (i == _selectedEntry);
                    if (isSelected) //flag says that we did draw one selected
                        drewOneSelected = true;
                    // The row comes from the offset within the page and the column from i % 5.
                    // Pages start at multiples of 10, so both agree on the grid. Example: i = 17
                    // on the page starting at 10 is row 1, column 2.
                    int rowNum = (i - startLevel) / 5;
                    int colNum = i % 5;
                    Vector2 position = Vector2.Zero;
                    position.X = _positionTopLevelMenuItem.X + colNum * 102; 
                    position.Y = _positionTopLevelMenuItem.Y + rowNum * levelMenuEntry.GetHeight(this);

                    // Squeeze effect if fading in/out
                    float squeeze = (float)Math.Pow(TransitionPosition, 2);
                    if (ScreenState == ScreenState.Active)  // align to left
                        position.X -= squeeze * 256;
                    else                                    // align to center
                        position.X += squeeze * 512;

                    // Draw the Item
                    levelMenuEntry.Draw(this, position, isSelected, gameTime);
                }

            }

            // When no level was drawn as selected and the screen is Active, text for returning to
            // the main menu is drawn at a fixed spot instead.
            if (!drewOneSelected && ScreenState == ScreenState.Active)
                spriteBatch.DrawString(spriteFont, "Return to \nMain Menu", 
                    new Vector2(820, 380), Color.White);


            // All six mascots get a Draw call with TransitionAlpha, after Update has chosen which
            // one is visible.
            _mascotVeryEasy.Draw(elapsedTime, spriteBatch, spriteFont, TransitionAlpha);
            _mascotEasy.Draw(elapsedTime, spriteBatch, spriteFont, TransitionAlpha);
            _mascotMedium.Draw(elapsedTime, spriteBatch, spriteFont, TransitionAlpha);
            _mascotHard.Draw(elapsedTime, spriteBatch, spriteFont, TransitionAlpha);
            _mascotVeryHard.Draw(elapsedTime, spriteBatch, spriteFont, TransitionAlpha);
            _mascotWizard.Draw(elapsedTime, spriteBatch, spriteFont, TransitionAlpha);

            // The batch ends before base.Draw, so everything drawn here is flushed first.
            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// This method usese the selected level to determine which 
        /// levels to draw for the current "pane"
        /// </summary>
        void GetStartAndEndLevelsToDraw(out int startLevel, out int endLevel, 
            out bool scrollArrowTopRequired, out bool scrollArrowBottomRequired)
        {
            // Ten levels per page, laid out in Draw as two rows of five.
            int levelsPerPage = 10;

            int startPage = _selectedEntry / levelsPerPage;
            // When Back is selected and its index is a multiple of 10, its own page would hold no
            // levels, so the previous page is shown. With Count 31, Back is 30: page 3 becomes
            // page 2, which draws entries 20 to 29.
            if ( (_selectedEntry == MenuEntries.Count-1) && ( (_selectedEntry % levelsPerPage) == 0 ))
                startPage -= 1;

            // startLevel goes negative only when Back is the sole entry (Count 1), which gives
            // page -1; it is clamped to 0 below.
            startLevel = startPage * levelsPerPage;
            endLevel = startLevel + levelsPerPage;

            //border cases
            if (startLevel < 0)
                startLevel = 0;
            // endLevel is exclusive and capped at Count - 1, so Back never falls inside the drawn
            // range.
            if (endLevel > MenuEntries.Count - 1)
                endLevel = MenuEntries.Count - 1;

            // The arrows show when levels lie before or after this page. With Count 31 and entry 5
            // selected, the range is 0 to 10, so only the down arrow is active.
            if (startLevel > 0)
                scrollArrowTopRequired = true;
            else
                scrollArrowTopRequired = false;
            if (endLevel < MenuEntries.Count - 1)
                scrollArrowBottomRequired = true;
            else
                scrollArrowBottomRequired = false;
        }

        public override void UnloadContent()
        {
            // Options are saved through the level repository on unload. Then the private content
            // manager releases the thumbnails loaded in LoadContent.
            ScreenManager.LevelRepository.SaveOptions();
            base.UnloadContent();
            _localContentManager.Unload();
        }
        #endregion

    }

}
