using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GP
{
    /// <summary>
    /// The fonts shared by all screens, loaded once through the screen manager's content manager.
    /// </summary>
    public class SpriteFonts
    {
        private SpriteFont _menuSpriteFont;
        private SpriteFont _menuSpriteFontLargeWhite;
        private SpriteFont _buttonsSpriteFont;
        private SpriteFont _detailsFont;
        private SpriteFont _LEDSpriteFont;

        public SpriteFont MenuSpriteFont { get { return _menuSpriteFont; } }
        /// <summary>
        /// Large font of the letter blocks.
        /// </summary>
        public SpriteFont MenuSpriteFontLargeWhite { get { return _menuSpriteFontLargeWhite; } }
        /// <summary>
        /// Font of the controller button marks; see GetStringForButton.
        /// </summary>
        public SpriteFont ButtonsSpriteFont { get { return _buttonsSpriteFont; } }
        public SpriteFont DetailsFont { get { return _detailsFont; } }
        /// <summary>
        /// Font of the level-end time read-out.
        /// </summary>
        public SpriteFont LEDSpriteFont { get { return _LEDSpriteFont; } }

        public SpriteFonts(ContentManager contentManager)
        {
            _menuSpriteFont = contentManager.Load<SpriteFont>("Content/Fonts/MenuSpriteFont");
            _menuSpriteFontLargeWhite = contentManager.Load<SpriteFont>("Content/Fonts/MenuSpriteFontLargeWhite");
            _buttonsSpriteFont = contentManager.Load<SpriteFont>("Content/Fonts/ButtonsSpriteFont");
            _detailsFont = contentManager.Load<SpriteFont>("Content/Fonts/DetailsFont");
            _LEDSpriteFont = contentManager.Load<SpriteFont>("Content/Fonts/LEDSpriteFont");
        }

        /// <summary>
        /// The mark of a controller button to draw with ButtonsSpriteFont, e.g. "(A)".
        /// </summary>
        public string GetStringForButton(Buttons button)
        {
            return "(" + button + ")";
        }
    }
}
