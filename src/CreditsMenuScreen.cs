#region File Description
//-----------------------------------------------------------------------------
// CreditsMenuScreen.cs
//
// Gerbil Physics
//-----------------------------------------------------------------------------
#endregion

using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

using GP;
using GP.Audio;

namespace GP
{
    /// <summary>
    /// Plays a timed credits sequence behind a single Back entry. LoadContent builds the image and
    /// text sprites with a screen-local content manager, adds them to _actors, and gives each
    /// hidden text sprite its own Timer. Update then reveals each timed sprite once its Timer drops
    /// below zero, and hides the block that shares its place, so later credits replace earlier
    /// ones. A RunOnce flag on each timed sprite makes its reveal happen a single time.
    /// UnloadContent frees the locally loaded textures before the base teardown.
    /// </summary>
    class CreditsMenuScreen: MenuScreen
    {
        /// <summary>
        /// Created in Initialize, so LoadContent must run after Initialize or its Load calls hit a
        /// null reference. It owns the menu textures that UnloadContent frees.
        /// </summary>
        ContentManager _localContentManager = null;
        
        /// <summary>
        /// Two images, king and light, are visible from the start and never hidden. The other eight
        /// sprites start hidden and are revealed by Update.
        /// </summary>
        Sprite _spriteKing, _spriteKingText, _spriteLight,
            _spriteAlvevan, _spriteArt, _spriteMain, _spriteMainHeart,
            _spriteSound1, _spriteSound2, _spriteFinal;

        /// <summary>
        /// LoadContent wires its Selected event to OnCancel, so choosing Back does the same as
        /// cancelling the screen.
        /// </summary>
        MenuEntry _backMenuEntry = new MenuEntry("Back");

        public CreditsMenuScreen()
            : base("Who Made This", true, false, 12, 8, -30)
        {
            _positionTopMenuItem = Dashboard.menuItemTopLeft_CreditsMenuScreen;
            
        } //end constructor


        public override void Initialize()
        {
            base.Initialize();

            _camera.ConfigureForMenuUsage();

            // A separate content manager lets this screen drop its own textures on exit without
            // touching assets loaded through other managers.
            _localContentManager = new ContentManager(Game1.GameServices);

        } //end Initialize


        public override void HandleInput(InputState input, GameTime gameTime)
        {
            ControllingPlayer = default(PlayerIndex?);
            base.HandleInput(input, gameTime);

        } //end HandleInput


        public override void UnloadContent()
        {
            // Unload releases every asset loaded through the local manager. The heart texture
            // comes from the screen manager, so it is not released here.
            _localContentManager.Unload();
            
            Dispose();

            base.UnloadContent();

        } //end UnloadContent

        
        public override void LoadContent()
        {
            SpriteFonts spriteFonts = _screenManager.SpriteFonts;

            // Create our menu entries.
            _backMenuEntry.Selected += OnCancel;

            // Back is the only menu entry. The credits themselves are sprites in _actors, not menu
            // entries.
            MenuEntries.Add(_backMenuEntry);

            base.LoadContent();


            Texture2D t = _localContentManager.Load<Texture2D>("Content/Textures/Menus/GerbilKingPillow");

            _spriteKing = new Sprite("king", 680, 350, 0.8f, this, _screenManager);
            _spriteKing.Load(t, null, AppearanceType.SimpleFade, 2);
            
            //very first item is visible
            _spriteKing.IsVisible = true;

            _actors.Add(_spriteKing);


            _spriteKingText = new Sprite("king text", "This chap didn't do much", Color.White, 320, 520, 1.2f, this, _screenManager);
            _spriteKingText.Load(null, null, AppearanceType.SimpleFade);
            _spriteKingText.IsVisible = false;
            // Text sprites pass null textures to Load and draw their string with this font
            // instead.
            _spriteKingText.SpriteSpriteFont = spriteFonts.MenuSpriteFont;
            
            //cntdwn timer
            _spriteKingText.RunOnce = false;
            // Reveal times climb in step with the show order: 3 for this caption, 6 and 7 for the
            // two top credit lines, 8 for the main block, 9.5 for the heart, 12 and 14 for the two
            // sound credit blocks, and 16 for the closing note.
            _spriteKingText.Timer = 3;

            _actors.Add(_spriteKingText);


            t = _localContentManager.Load<Texture2D>("Content/Textures/Levels/HeavenFront");
            
            _spriteLight = new Sprite("light", 700, 400, 1, this, _screenManager);
            _spriteLight.Load(t, null, AppearanceType.SimpleFade, 3);
            _spriteLight.IsVisible = true;

            _actors.Add(_spriteLight);


            _spriteAlvevan = new Sprite("alvevan", "Development: Alex Sample (pencelgames.example)", 
                Color.LightBlue, 80, 270, 1.1f, this, _screenManager);
            _spriteAlvevan.Load(null, null, AppearanceType.SimpleFade);
            _spriteAlvevan.IsVisible = false;
            _spriteAlvevan.SpriteSpriteFont = spriteFonts.MenuSpriteFont;

            //cntdwn timer
            _spriteAlvevan.RunOnce = false;
            _spriteAlvevan.Timer = 6;
 
            _actors.Add(_spriteAlvevan);

            
            _spriteArt = new Sprite("art", "Art & Level Design: Robin Example (artstudio.example)",
                Color.LightBlue, 80, 330, 1.1f, this, _screenManager);
            _spriteArt.Load(null, null, AppearanceType.SimpleFade);
            _spriteArt.IsVisible = false;
            _spriteArt.SpriteSpriteFont = spriteFonts.MenuSpriteFont;

            //cntdwn timer
            _spriteArt.RunOnce = false;
            _spriteArt.Timer = 7;
 
            _actors.Add(_spriteArt);

            
            // Each credit block is one string with line breaks, drawn as a single multi-line
            // sprite.
            string s = "\nVoice & Patience: Dana";
            s += "\nMusic: Kevin MacLeod (incompetech.com)";
            s += "\nPhysics: Farseer    Particles: Mercury";
            s += "\nLevel Editor: Gleed2D";
            
            // This block shares y 330 with the art line. Its leading line break starts the visible
            // text one row lower, below the art line, which stays on screen.
            _spriteMain = new Sprite("main", s,
                Color.LightBlue, 80, 330, 1, this, _screenManager);
            _spriteMain.Load(null, null, AppearanceType.SimpleFade);
            _spriteMain.IsVisible = false;
            _spriteMain.SpriteSpriteFont = spriteFonts.MenuSpriteFont;

            //cntdwn timer
            _spriteMain.RunOnce = false;
            _spriteMain.Timer = 8;
 
            _actors.Add(_spriteMain);
            
            
            _spriteMainHeart = new Sprite("heart", 623, 422, 0.45f, this, _screenManager);
            // The heart uses a texture shared through the screen manager rather than one loaded by
            // this screen.
            _spriteMainHeart.Load(_screenManager.HeartTexture, null, AppearanceType.SimpleFade);
            _spriteMainHeart.IsVisible = false;
            
            //cntdwn timer
            _spriteMainHeart.RunOnce = false;
            // At 9.5 the heart appears after the main block at 8. Both are hidden together when
            // the first sound block appears at 12.
            _spriteMainHeart.Timer = 9.5f;
 
            _actors.Add(_spriteMainHeart);


            s = "Sound Effects: FreeSound.Org Creative Commons +1 License";
            s += "\n'soundmaker01' samplepack: battle fx; 'soundmaker02' sample";
            s += "\npack: War n Battle sounds; 'soundmaker03' sample pack:";
            s += "\nbuttons; 'soundmaker04' track 35108";
            
            // Both sound credit blocks sit at y 400. The second one hides the first when it
            // appears, so they take turns in the same place.
            _spriteSound1 = new Sprite("sound1", s,
                Color.LightBlue, 80, 400, 0.85f, this, _screenManager);
            _spriteSound1.Load(null, null, AppearanceType.SimpleFade);
            _spriteSound1.IsVisible = false;
            _spriteSound1.SpriteSpriteFont = spriteFonts.MenuSpriteFont;

            //cntdwn timer
            _spriteSound1.RunOnce = false;
            _spriteSound1.Timer = 12;
 
            _actors.Add(_spriteSound1);
            
            s = "Sound Effects: FreeSound.Org Creative Commons +1 License";
            s += "\n'soundmaker05' 634166, 74441; 'soundmaker06' tracks 81054";
            s += "\n63175; 'soundmaker07' track 559052, 'soundmaker08' 533680; ";
            s += "\n'soundmaker09' 7037; 'soundmaker10' 33629; 'soundmaker11', 59263.";
            
            _spriteSound2 = new Sprite("sound1", s,
                Color.LightBlue, 80, 400, 0.85f, this, _screenManager);
            _spriteSound2.Load(null, null, AppearanceType.SimpleFade);
            _spriteSound2.IsVisible = false;
            _spriteSound2.SpriteSpriteFont = spriteFonts.MenuSpriteFont;

            //cntdwn timer
            _spriteSound2.RunOnce = false;
            _spriteSound2.Timer = 14;
 
            _actors.Add(_spriteSound2);

            
            s = "\n  And, of course, thanks to YOU for playing!";
            s += "\nIf you enjoyed this game take a brief moment";
            s += "\n   to rate it.  We appreciate the support ;)";
            
            _spriteFinal = new Sprite("final", s,
                Color.LightBlue, 80, 350, 1.05f, this, _screenManager);
            _spriteFinal.Load(null, null, AppearanceType.SimpleFade);
            _spriteFinal.IsVisible = false;
            _spriteFinal.SpriteSpriteFont = spriteFonts.MenuSpriteFont;

            //cntdwn timer
            _spriteFinal.RunOnce = false;
            _spriteFinal.Timer = 16;
 
            _actors.Add(_spriteFinal);

            
        } //end LoadContent


        /// <summary>
        /// Timed reveals are checked after the base update on every frame, even when another screen
        /// has focus, so the sequence keeps going in the background.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            //do base update, ie base updates camera, and calls full screen check.  For
            //things that are not needing to be in focus, still needs to happen in the
            //background like animations.  That's why updates happen regardless whether
            //this screen is active and getting input...
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);


            //COUNTDOWN TIMERS - DO NOT PAUSE THEM!
            if(_spriteKingText.Timer < 0 && !_spriteKingText.RunOnce)
            {
                // Setting RunOnce makes this block run only once. Without it, IsVisible would be
                // forced back to true every frame once the Timer is below zero, and a later block
                // could never keep this sprite hidden.
                _spriteKingText.RunOnce = true;
                _spriteKingText.IsVisible = true;
            }

            
            // This reveal also hides the king caption, so that caption is on screen only between
            // Timer marks 3 and 6.
            if (_spriteAlvevan.Timer < 0 && !_spriteAlvevan.RunOnce)
            {
                _spriteAlvevan.RunOnce = true;
                _spriteAlvevan.IsVisible = true;
                _spriteKingText.IsVisible = false;
            }
            
            
            if (_spriteArt.Timer < 0 && !_spriteArt.RunOnce)
            {
                _spriteArt.RunOnce = true;
                _spriteArt.IsVisible = true;
            }
            
            
            if (_spriteMain.Timer < 0 && !_spriteMain.RunOnce)
            {
                _spriteMain.RunOnce = true;
                _spriteMain.IsVisible = true;
            }
            
            
            if (_spriteMainHeart.Timer < 0 && !_spriteMainHeart.RunOnce)
            {
                _spriteMainHeart.RunOnce = true;
                _spriteMainHeart.IsVisible = true;
            }

            
            // The main block and the heart are hidden here. In Timer terms, the main block shows
            // from 8 to 12 and the heart from 9.5 to 12.
            if (_spriteSound1.Timer < 0 && !_spriteSound1.RunOnce)
            {
                _spriteSound1.RunOnce = true;
                _spriteSound1.IsVisible = true;
                _spriteMain.IsVisible = false;
                _spriteMainHeart.IsVisible = false;
            }

            
            if (_spriteSound2.Timer < 0 && !_spriteSound2.RunOnce)
            {
                _spriteSound2.RunOnce = true;
                _spriteSound2.IsVisible = true;
                _spriteSound1.IsVisible = false;
            }

            
            // Nothing hides the closing note. Once it appears, it stays on screen with the two
            // images and the two top credit lines until the screen is left.
            if (_spriteFinal.Timer < 0 && !_spriteFinal.RunOnce)
            {
                _spriteFinal.RunOnce = true;
                _spriteFinal.IsVisible = true;
                _spriteSound2.IsVisible = false;
            }
            
        } //end Update

        
    } //end class
} //end namespace
