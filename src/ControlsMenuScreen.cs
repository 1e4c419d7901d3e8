/*
 * Menu screen that shows one image of the game's controls alongside a single Back entry wired to
 * the inherited OnCancel handler. The image comes from a ContentManager owned by this screen,
 * which LoadContent creates and fills and UnloadContent unloads, so Draw needs LoadContent to have
 * run first. Draw lets the base menu render, then draws the image in its own sprite batch, faded
 * with the screen's transition alpha.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace GP
{ 
    /// <summary>
    /// The controls screen shows an image of the game's controls
    /// together with a back entry.
    /// </summary>
    internal class ControlsMenuScreen : MenuScreen
    {
        MenuEntry _backMenuEntry = new MenuEntry("Back");

        private ContentManager _localContentManager;
        private Texture2D _controlsTexture;

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public ControlsMenuScreen()
            : base("Controls", true)
        {      
            _positionTopMenuItem = Dashboard.menuItemTopLeft_ControlsMenuScreen;
        }
        #endregion




        public override void Initialize()
        {
            base.Initialize();
            _camera.ConfigureForMenuUsage();

        }
        public override void LoadContent()
        {
            base.LoadContent();

            // A screen-local ContentManager lets UnloadContent free this texture without unloading
            // content held by other managers.
            _localContentManager = new ContentManager(Game1.GameServices);

            _controlsTexture = _localContentManager.Load<Texture2D>("Content/Textures/Menus/controls_to_use");
        
            _backMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(OnCancel);       
            MenuEntries.Add(_backMenuEntry);
        }

        public override void UnloadContent()
        {
            _localContentManager.Unload();
            Dispose();

            base.UnloadContent();
        }



        #region Virtual Methods


        public override void HandleInput(InputState input, GameTime gameTime)
        {
            // Cleared on every call, before the base handler reads any input.
            ControllingPlayer = null;

            base.HandleInput(input, gameTime);
        }
        #endregion

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = ScreenManager.SpriteBatch;

            base.Draw(gameTime);

            // A separate batch is started only after base.Draw returns, so the image is drawn
            // after the menu.
            sb.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            Color panelcolor = Color.White;
            // The image fades in and out with the screen's transition.
            panelcolor.A = TransitionAlpha;           

            sb.Draw(_controlsTexture, new Vector2(150, 280), panelcolor);
            

            sb.End();
        }


    }
}
