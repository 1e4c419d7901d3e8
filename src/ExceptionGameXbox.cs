#region Using Statements
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GP
{
    /// <summary>
    /// The crash screen Program.Main runs after an unhandled exception: shows the exception's
    /// text until Back or Escape is pressed.
    /// </summary>
    public class ExceptionGameXbox : Game
    {
        #region Fields

        private Exception _exception;
        private SpriteBatch _spriteBatch;
        private SpriteFont _font;
        private string _text;

        private const int _margin = 64;
        /// <summary>
        /// Characters of the details font that fit across the screen between the margins.
        /// </summary>
        private const int _lineLength = 140;

        #endregion

        #region Initialization

        public ExceptionGameXbox(Exception exception)
        {
            _exception = exception;

            // MonoGame (DesktopGL) leaves the crashed game's GL context queued for the next game
            // loop to delete; by then SDL has shut down and the deletion crashes the process.
            ((List<IntPtr>)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();

            GraphicsDeviceManager graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            Content.RootDirectory = "Content";
        }

        protected override void LoadContent()
        {
            _spriteBatch = new SpriteBatch(GraphicsDevice);
            _font = Content.Load<SpriteFont>("Fonts/DetailsFont");
            foreach (string line in ("The game has stopped with an error. Press Back or Escape to quit.\n\n" + _exception).Replace("\r", "").Split('\n'))
                _text += string.Join("\n", line.WordWrapAsList(_lineLength)) + "\n";
        }

        #endregion

        #region Update and Draw

        protected override void Update(GameTime gameTime)
        {
            if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Back) || Keyboard.GetState().IsKeyDown(Keys.Escape))
                Exit();

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            _spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            _spriteBatch.DrawString(_font, _text, new Vector2(_margin, _margin / 2), Color.White);
            _spriteBatch.End();

            base.Draw(gameTime);
        }

        #endregion
    }
}
