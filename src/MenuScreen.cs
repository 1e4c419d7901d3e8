/*
 * Base for menu screens: it keeps a list of entries, moves the selection with wraparound,
 * dispatches select and cancel, and draws entries stacked down from a top-left position that
 * slides during transitions. When the title uses physics, Initialize creates a simulator and
 * LoadContent adds a ground and, optionally, a gerbil. Update then drops the title letters once,
 * drops one topper block and spawns timed bombs, but only while the screen is uncovered, focused
 * and unpaused. Bombs leave the list when they time out. Initialize must run before LoadContent,
 * because the bodies need the simulator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GP.Audio;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

namespace GP
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        protected List<MenuEntry> _menuEntries = new List<MenuEntry>();
        /// <summary>
        /// Extra vertical spacing added after each top-level entry's height in Draw.
        /// </summary>
        protected float _lineHeightAdjustment;
        /// <summary>
        /// Index into _menuEntries. HandleInput wraps it at both ends.
        /// </summary>
        protected int _selectedEntry;
        protected string _menuTitle;
        /// <summary>
        /// Seconds until the next bomb spawns. The constructors overwrite the initializer with
        /// firstBombDelay.
        /// </summary>
        float _bombTimer = 7.0f;
        /// <summary>
        /// Seconds until the single topper block drops. It is set to float.MaxValue after spawning,
        /// so it never fires again.
        /// </summary>
        float _topperTimer = 3.0f;
        /// <summary>
        /// Separate sparkle countdowns for a selected top-level entry (0.16 s) and a selected entry
        /// at any other level (0.2 s).
        /// </summary>
        protected float _sparkleTimer = 0.16f;
        protected float _sparkleTimerLevel = 0.2f;
        protected Vector2 _positionTopMenuItem;
        /// <summary>
        /// Set once MenuTitlePayload has run, so the title letters are created only on the first
        /// eligible update.
        /// </summary>
        protected bool _runOnceIntro = false;
        protected bool _menuTitleDoesntExist;
        protected bool _menuTitleUsesPhysics;
        protected bool _menuTitleHasGerbilAction;
        protected AudioManager _audioManager;

        #endregion
        #region Properties
        
        /// <summary>
        /// Gets the list of menu entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected List<MenuEntry> MenuEntries
        {
            get { return _menuEntries; }
        }

        #endregion
        #region Initialization

        /// <summary>
        /// Parameterless form: no title is drawn, there is no physics and lettersToShadeOnLeft is
        /// 1.
        /// </summary>
        public MenuScreen() :
            this("", false, false, 0.0f, 1, 0.0f, true)
        {
        }
        /// <summary>
        /// The physics-title variants default to gerbil action and a 7-second first bomb. This one
        /// shades 0 letters.
        /// </summary>
        public MenuScreen(string menuTitle, bool menuTitleUsesPhysics) :
            this(menuTitle, menuTitleUsesPhysics, true, 7.0f, 0, 0.0f, false)
        {
        }
        public MenuScreen(string menuTitle, bool menuTitleUsesPhysics, int lettersToShadeOnLeft) :
            this(menuTitle, menuTitleUsesPhysics, true, 7.0f, lettersToShadeOnLeft, 0.0f, false)
        {
        }
        public MenuScreen(string menuTitle, bool menuTitleUsesPhysics, bool menuTitleHasGerbilAction, float firstBombDelay, int lettersToShadeOnLeft, float letterHorizontalOffset) :
            this(menuTitle, menuTitleUsesPhysics, menuTitleHasGerbilAction, firstBombDelay, lettersToShadeOnLeft, letterHorizontalOffset, false)
        {
        }
        /// <summary>
        /// Every public constructor ends here. Transitions take 0.5 s each way, and entries start
        /// at the default Dashboard position, which derived constructors can replace after this
        /// runs.
        /// </summary>
        MenuScreen(string menuTitle, bool menuTitleUsesPhysics, bool menuTitleHasGerbilAction, float firstBombDelay, int lettersToShadeOnLeft, float letterHorizontalOffset, bool menuTitleDoesNotExist)
        {
            _menuTitle = menuTitle;
            _lettersToShadeOnLeft = lettersToShadeOnLeft;
            _letterHorizontalOffset = letterHorizontalOffset;
            _menuTitleUsesPhysics = menuTitleUsesPhysics;
            _menuTitleHasGerbilAction = menuTitleHasGerbilAction;
            _menuTitleDoesntExist = menuTitleDoesNotExist;
            _bombTimer = firstBombDelay;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            _positionTopMenuItem = Dashboard.menuItemTopLeft;
        }

        public override void Initialize()
        {
            base.Initialize();

            // HandleInput plays sounds through this manager, so Initialize must have run before
            // any input is handled.
            _audioManager = (AudioManager)Game1.GameServices.GetService(typeof(AudioManager));

            if (_menuTitleUsesPhysics)
            {
                // Gravity of 145 pointing down the screen, since positive Y points down.
                PhysicsSimulator = new PhysicsSimulator(new Vector2(0, 145));
                // The narrow-phase collider is set on the PhysicsSimulator type rather than this
                // instance, taking the choice stored by the options screen.
                FarseerGames.FarseerPhysics.PhysicsSimulator.NarrowPhaseCollider = OptionsMenuScreen.FarseerNarrowPhaseCollider;
                PhysicsSimulator.BiasFactor = 0.05f;
                PhysicsSimulator.Iterations = 10;
                PhysicsSimulator.MaxContactsToDetect = 4;
                PhysicsSimulator.MaxContactsToResolve = 2;
                PhysicsSimulator.AllowedPenetration = 0.1f;
                PhysicsSimulator.FrictionType = FrictionType.Minimum;

                this.PhysicsSimulatorView = new PhysicsSimulatorView(PhysicsSimulator);
                PhysicsSimulatorView.PerformancePanelTopLeftOffset = new Vector2(180, -50);
                PhysicsSimulatorView.EnableEdgeView = true;
            }
        }
        public override void LoadContent()
        {
            base.LoadContent();

            if (_menuTitleUsesPhysics)
            {
                if (_menuTitleHasGerbilAction)
                {
                    // The gerbil starts at y -200, above the view, and falls in.
                    Block gerbil = new Block("LeftIron", 130, -200, 64, 64, BlockStyle.Circle, Material.Steel, 2.0f, 0.0f, 0.0f, GetRandomGerbilColor(), Color.Orange, false, false, false, BlockPersonality.Gerbil, null, PhysicsSimulator, this, _screenManager, CollisionCategory.Cat1, true);
                    gerbil.Load(null, null);
                    gerbil.Body.ActorOwningThisBody = gerbil;
                    _actors.Add(gerbil);
                }

                // The ground is added to the actor list. Draw also paints groundTexture at (110,
                // 188) between the background and foreground actors.
                Ground ground = new Ground("Ground", 630, 200, 1040, 16, false, false, true, 1.0f, 0.2f, Color.White, Color.White, Color.White, PhysicsSimulator, this, this.ScreenManager, CollisionCategory.Cat1, false);
                ground.Load(null, null);
                ground.Body.ActorOwningThisBody = ground;
                _actors.Add(ground);
            }
        }
        public override void UnloadContent()
        {
            // After disposal, the timeout handlers are detached from any remaining bombs so they
            // no longer call back into this screen.
            Dispose();
            base.UnloadContent();

            foreach (Bomb bomb in _bombs)
                bomb.OnTimeout -= OnBomb_Timeout;
            _bombs.Clear();
        }
        #endregion

        #region Handle Input
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            // Move to the previous menu entry?
            if (input.IsMenuUp(ControllingPlayer, out PlayerIndex playerIndex))
            {
                ControllingPlayer = playerIndex;
                _selectedEntry--;

                // Moving up from 0 wraps to the last entry; with 3 entries the index becomes 2.
                if (_selectedEntry < 0)
                    _selectedEntry = _menuEntries.Count - 1;

                _audioManager.PlaySound(SoundItemID.MenuMove);
            }

            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer, out playerIndex))
            {
                ControllingPlayer = playerIndex;
                _selectedEntry++;

                // Moving down past the last entry wraps to 0; with 3 entries, index 3 becomes 0.
                if (_selectedEntry >= _menuEntries.Count)
                    _selectedEntry = 0;

                _audioManager.PlaySound(SoundItemID.MenuMove);
            }

            // Select and cancel are exclusive within one call, and select wins if both register.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                ControllingPlayer = playerIndex;
                // The base OnSelectEntry indexes with _selectedEntry rather than entryIndex. From
                // this call site the two are equal.
                OnSelectEntry(_selectedEntry, playerIndex);

                _audioManager.PlaySound(SoundItemID.MenuSelect);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                ControllingPlayer = playerIndex;
                _audioManager.PlaySound(SoundItemID.MenuCancel);

                OnCancel(playerIndex);
            }
        }
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            _menuEntries[_selectedEntry].OnSelectEntry(playerIndex);
        }
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }
        /// <summary>
        /// Adapter with an event-handler signature, so a MenuEntry's Selected event can trigger the
        /// virtual OnCancel, as the Back entry in HowToPlayMenuScreen does.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }
        #endregion
        #region Update and Draw
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _sparkleTimer -= elapsedTime;
            _sparkleTimerLevel -= elapsedTime;

            for (int i = 0; i < _menuEntries.Count; i++)
            {
                // Entries count as selected only while this screen is active, so a covered menu
                // shows no highlight or sparkles.
                bool isSelected = IsActive && (i == _selectedEntry);
                _menuEntries[i].Update(this, isSelected, gameTime);

                if (isSelected)
                {
                    // Sparkle fx
                    if (_menuEntries[i].Level == 0)
                    {
                        if (_sparkleTimer < 0)
                        {
                            _sparkleTimer = 0.16f;
                            // The top-level sparkle sits to the left of the entry: X minus 1.2
                            // times its origin X, minus 10. For example, a position X of 300 and
                            // an origin X of 50 give 230.
                            Vector2 particlePosition = new Vector2(_menuEntries[i].Position.X - (_menuEntries[i].Origin.X * 1.2f) - 10, _menuEntries[i].Position.Y);
                            _screenManager.EffectsManagerMenus.CreateParticleEffect(ParticleEffectType.MenuStars_01, particlePosition);
                        }
                    }
                    else
                    {
                        if (_sparkleTimerLevel < 0)
                        {
                            _sparkleTimerLevel = 0.2f;
                            // Entries at any other level get a ring effect centred on their
                            // position instead.
                            Vector2 particlePosition = new Vector2(_menuEntries[i].Position.X, _menuEntries[i].Position.Y);
                            _screenManager.EffectsManagerMenus.CreateParticleEffect(ParticleEffectType.MenuStarsRing_01, particlePosition);
                        }
                    }
                }
            }

            if (_menuTitleUsesPhysics)
            {
                // While another screen covers this one or has focus, or the game is paused, the
                // physics and the spawn timers all stop.
                if (!coveredByOtherScreen && !otherScreenHasFocus && !_screenManager.IsGamePaused)
                {
                    _bombTimer -= elapsedTime;
                    _topperTimer -= elapsedTime;

                    // The title letters are created on the first eligible update rather than in
                    // LoadContent, so their drop starts only once the screen is uncovered and
                    // running.
                    if (!_runOnceIntro)
                    {
                        MenuTitlePayload();
                        _runOnceIntro = true;
                    }

                    if (_topperTimer < 0)
                    {
                        if (_menuTitleHasGerbilAction)
                        {
                            BlockStyle style;
                            if (GP.Helpers.RandomHelper.NextBool())
                                style = BlockStyle.Circle;
                            else
                                style = BlockStyle.Rectangle;

                            // The topper spawns at a random x from the 130–1000 range and a y of
                            // -300 minus a value from the 100–200 range, well above the view. Its
                            // shape is a random circle or rectangle.
                            Block topper = new Block("Toppers", GP.Helpers.RandomHelper.NextInt(130, 1000), -300 - GP.Helpers.RandomHelper.NextInt(100, 200), 72, 72, style, Material.Wood, 2.0f, 0.0f, 0.0f, GetRandomGerbilColor(), Color.Orange, false, true, false, BlockPersonality.Gerbil, null, PhysicsSimulator, this, _screenManager, CollisionCategory.Cat1, true);
                            topper.Load(null, null);
                            topper.Body.ActorOwningThisBody = topper;
                            _actors.Add(topper);

                            // This reset happens only with gerbil action. Without it, the timer
                            // keeps running down without effect.
                            _topperTimer = float.MaxValue;
                        }
                    }

                    if (_bombTimer < 0)
                    {
                        // Each bomb starts at a random x between 200 and 1000 and a y between 160
                        // and 165.
                        Vector2 locationStart = new Vector2(GP.Helpers.RandomHelper.NextFloat(200, 1000), GP.Helpers.RandomHelper.NextFloat(160, 165));
                        // The bomb's name is its start position as text.
                        Bomb newBomb = new Bomb(locationStart.ToString(), locationStart, 3.0f, 100.0f, PhysicsSimulator, this, this.ScreenManager);
                        newBomb.Load(_screenManager.bombTexture);
                        newBomb.OnTimeout += OnBomb_Timeout;
                        _bombs.Add(newBomb);

                        _screenManager.AudioManager.PlaySound(SoundItemID.Hiss, 1.0f, 0.0f, newBomb.PositionPanForAudio);

                        // The next bomb comes 7 times a random 2–3 seconds later, so 14 to 21
                        // seconds.
                        _bombTimer = 7.0f * GP.Helpers.RandomHelper.NextFloat(2.0f, 3.0f);
                    }

                    // Iterating backwards keeps the loop valid if a timeout raised during Update
                    // removes the bomb through OnBomb_Timeout.
                    for (int index = _bombs.Count - 1; index >= 0; --index)
                        _bombs[index].Update(elapsedTime);

                    foreach (Actor actor in _actors)
                        actor.Update(elapsedTime);
                    foreach (Actor actor in _actorsForeground)
                        actor.Update(elapsedTime);
                    // Every actor steps before any post-physics pass runs. Cull and RemoveInactive
                    // come after the foreach loops, so the list is not changed while it is being
                    // enumerated.
                    foreach (Actor actor in _actors)
                        actor.UpdateAfterPhysics(elapsedTime);
                    foreach (Actor actor in _actorsForeground)
                        actor.UpdateAfterPhysics(elapsedTime);
                    _actors.Cull();
                    _actors.RemoveInactive();
                }
            }
        }
        /// <summary>
        /// Virtual so derived screens can replace what falls. The base drops the title text as
        /// letter blocks shaped by the wobble curve.
        /// </summary>
        protected virtual void MenuTitlePayload()
        {
            CreateLetterBlocks(_menuTitle, Vector2.One, _screenManager.CurveWobble, 1.0f, CollisionCategory.Cat1, Color.LightGray, Dashboard.LetterTopLeft, Dashboard.LetterBottomLeft, Dashboard.LetterTopRight, Dashboard.LetterBottomRight);
        }
        void OnBomb_Timeout(Bomb sender, Vector2 position)
        {
            // Unsubscribing before removal leaves the bomb with no handler pointing back at this
            // screen.
            sender.OnTimeout -= OnBomb_Timeout;
            _bombs.Remove(sender);
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = this.ScreenManager.SpriteFonts.MenuSpriteFont;
            Vector2 position = _positionTopMenuItem;
            // Squaring makes the slide slow near its end. At TransitionPosition 0.5 the offset is
            // 0.25, so entries sit 64 px to the left while arriving, or 128 px to the right while
            // leaving.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            if (!_menuTitleDoesntExist)
            {
                // A title without physics is drawn as plain text. A physics title is drawn through
                // its actors.
                if (!_menuTitleUsesPhysics)
                {
                    float letterScale = 1.4f;
                    // Titles longer than 30 characters shrink from scale 1.4 to 1.1.
                    if (_menuTitle != null && _menuTitle.Length > 30)
                        letterScale = 1.1f;

                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

                    Vector2 titlePosition = new Vector2(633, 110);
                    // Using half the measured size as the origin centres the title on (633, 110).
                    Vector2 letterOrigin = font.MeasureString(_menuTitle) / 2;
                    Color titleColor = Dashboard.MenuTitleColor;
                    titleColor.A = TransitionAlpha;

                    // Gently transition the title position to make it re-appear
                    titlePosition.Y -= transitionOffset * 100;

                    spriteBatch.DrawString(font, _menuTitle, titlePosition, titleColor, 0, letterOrigin, letterScale, SpriteEffects.None, 0);

                    spriteBatch.End();
                }
                else
                {
                    // Immediate sorting under the camera matrix draws in call order in world
                    // space: background actors, then the ground texture, then foreground actors,
                    // then bombs on top.
                    this.ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, _camera.CameraMatrix);

                    foreach (Actor actor in _actors)
                        actor.Draw(elapsedTime, this.ScreenManager.SpriteBatch, null, TransitionAlpha);

                    Color groundColor = Color.White;
                    groundColor.A = TransitionAlpha;
                    this.ScreenManager.SpriteBatch.Draw(_screenManager.groundTexture, new Vector2(110, 188), groundColor);

                    foreach (Actor actor in _actorsForeground)
                        actor.Draw(elapsedTime, this.ScreenManager.SpriteBatch, null, TransitionAlpha);

                    for (int index = _bombs.Count - 1; index >= 0; --index)
                        _bombs[index].Draw(elapsedTime, this.ScreenManager.SpriteBatch, this.ScreenManager.SpriteFonts.DetailsFont, TransitionAlpha);

                    this.ScreenManager.SpriteBatch.End();

                    // base.Draw and the effects run only in the physics branch. They come before
                    // the entry pass, so the entries appear over them.
                    base.Draw(gameTime);

                    _screenManager.EffectsManager.Draw(gameTime);
                }
            }

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            // Draw each menu entry in turn.
            for (int i = 0; i < _menuEntries.Count; i++)
            {
                MenuEntry menuEntry = _menuEntries[i];
                // Only level-0 entries are laid out here. Entries at other levels are updated, but
                // this loop does not draw them.
                if (menuEntry.Level == 0)
                {
                    bool isSelected = IsActive && (i == _selectedEntry);
                    menuEntry.Draw(this, position, isSelected, gameTime);
                    // Each drawn entry pushes the next one down by its own height plus
                    // _lineHeightAdjustment.
                    position.Y += menuEntry.GetHeight(this) + _lineHeightAdjustment;
                }
            }

            spriteBatch.End();
        }

        #endregion
    }
}
