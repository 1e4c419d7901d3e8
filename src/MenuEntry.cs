#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GP
{
    /// <summary>
    /// One line of text in a MenuScreen. The selected entry pulses and takes the highlight
    /// colour, and every entry fades with its screen's transition.
    /// </summary>
    internal class MenuEntry
    {
        #region Fields

        protected string _text;

        /// <summary>
        /// 0 when not selected, rising to 1 over a quarter of a second once selected.
        /// </summary>
        protected float _selectionFade;

        /// <summary>
        /// Filled and drawn by LevelMenuEntry only.
        /// </summary>
        protected List<string> _textLongWordWrapped;

        private bool _centerHorizontally;

        #endregion

        #region Properties

        /// <summary>
        /// Raised when the entry is chosen, with the entry itself as sender.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>
        /// 0 for ordinary entries; the site number for level entries.
        /// </summary>
        public int Level { get; private set; }

        /// <summary>
        /// Where the entry was last drawn, and the origin of its text in that draw.
        /// </summary>
        public Vector2 Position { get; private set; }
        public Vector2 Origin { get; private set; }

        #endregion

        #region Initialization

        public MenuEntry(string text)
            : this(text, 0, false)
        {
        }

        /// <summary>
        /// centerHorizontally centres the text on the draw position instead of starting it there.
        /// </summary>
        public MenuEntry(string text, int level, bool centerHorizontally)
        {
            _text = text;
            Level = level;
            _centerHorizontally = centerHorizontally;
        }

        #endregion

        #region Update and Draw

        protected internal void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        public void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            float fadeStep = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            _selectionFade = MathHelper.Clamp(_selectionFade + (isSelected ? fadeStep : -fadeStep), 0, 1);
        }

        /// <summary>
        /// Draws the text vertically centred on position. The caller has begun the SpriteBatch.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
        {
            SpriteFont font = screen.ScreenManager.SpriteFonts.MenuSpriteFont;

            Color color = Color.Lerp(Color.White, Dashboard.MenuEntrySelected, _selectionFade);
            color.A = screen.TransitionAlpha;

            // Up to 5% larger, pulsing about once a second.
            float scale = 1 + (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 6) * 0.05f * _selectionFade;

            Position = position;
            Origin = new Vector2(_centerHorizontally ? font.MeasureString(_text).X / 2 : 0, font.LineSpacing / 2);

            screen.ScreenManager.SpriteBatch.DrawString(font, _text, position, color, 0, Origin, scale, SpriteEffects.None, 0);
        }

        public virtual int GetHeight(MenuScreen screen)
        {
            return screen.ScreenManager.SpriteFonts.MenuSpriteFont.LineSpacing;
        }

        #endregion
    }
}
