#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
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
            _text = WordWrap("The game has stopped with an error. Press Back or Escape to quit.\n\n" + _exception, 1280 - 2 * _margin);
        }

        /// <summary>
        /// Breaks each line so it fits maxWidth pixels, at the last space that fits or, in a word
        /// too long for a line, anywhere. Characters the font lacks become '?'.
        /// </summary>
        private string WordWrap(string text, float maxWidth)
        {
            text = new string(text.Replace("\r", "").Select(c => c == '\n' || _font.Characters.Contains(c) ? c : '?').ToArray());

            string wrapped = "";
            foreach (string line in text.Split('\n'))
            {
                string rest = line;
                while (_font.MeasureString(rest).X > maxWidth)
                {
                    int length = rest.Length - 1;
                    while (length > 1 && _font.MeasureString(rest.Substring(0, length)).X > maxWidth)
                        length--;

                    int space = rest.LastIndexOf(' ', length);
                    if (space > 0)
                        length = space;

                    wrapped += rest.Substring(0, length) + "\n";
                    rest = rest.Substring(length).TrimStart(' ');
                }
                wrapped += rest + "\n";
            }
            return wrapped;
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

            _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            _spriteBatch.DrawString(_font, _text, new Vector2(_margin, _margin / 2), Color.White);
            _spriteBatch.End();

            base.Draw(gameTime);
        }

        #endregion
    }
}
