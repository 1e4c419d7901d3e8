using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using GP.Audio;

namespace GP
{
    class PressStartMenuScreen : MenuScreen
    {
        #region Initializers

        public PressStartMenuScreen()
        {
            //controls the Fade in and out for the menu 
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // The gap in the text leaves room for the button glyph drawn over it in Draw.
            MenuEntry pressStartMenuEntry = new MenuEntry("Press     To Play");
            pressStartMenuEntry.Selected += PressStartMenuEntrySelected;

            //add to the game
            MenuEntries.Add(pressStartMenuEntry);

            //move the position of the menu item down
            _positionTopMenuItem = Dashboard.menuItemTopLeft_PressStartMenuScreen; 
        }

        public override void Initialize()
        {
            base.Initialize();

            //camera
            _camera.ConfigureForMenuUsage();
        }

        public override void LoadContent()
        {
            base.LoadContent();

            //to play the start screen dummy music
            _screenManager.AudioManager.EnableSongsAndCheckTracks(PlaylistStyle.Menus);
        }

        #endregion

        #region Handle Input

        /// Handles menu input.
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            // For input tests we pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // OnSelectEntry and OnCancel, so they can tell which player triggered them.
            PlayerIndex playerIndex;

            // The player who presses select becomes the controlling player, and the main menu
            // opened by the selection handler is given to that player.
            if(input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                ControllingPlayer = playerIndex;
                OnSelectEntry(_selectedEntry, playerIndex); //pass through to event trigger method

                //any selection sound plays here
                _audioManager.PlaySound(SoundItemID.MenuSelect, 1f, 0.0f, 0.0f);            
            }
        }

        #endregion

        #region Draw

        //draw special characters
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, _camera.CameraMatrix);

            //fade entry
            Color color = Color.White;
            // This follows the screen's fade, reaching at most 90% opacity, so the glyph fades
            // along with the menu text.
            color.A = (byte)(TransitionAlpha * 0.9f);

            //draw a START symbol 
            ScreenManager.SpriteBatch.DrawString(ScreenManager.SpriteFonts.ButtonsSpriteFont, "%",
                new Vector2(579.0f, 313f), color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

            ScreenManager.SpriteBatch.End();
        }
        #endregion

        #region Unload

        public override void UnloadContent()
        {
            Dispose();

            base.UnloadContent();
        }

        #endregion

        #region Event Handlers

        //when pressing any key
        void PressStartMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            //queue next time for song when returning from this
            ScreenManager.AudioManager.ForceSongCheck();


            ExitScreen();
            ScreenManager.AddScreen(new MainMenuScreen(), ControllingPlayer);
        }
        #endregion
    }
}
