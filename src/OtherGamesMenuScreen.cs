/*
 * Shows a menu page titled "Other Games" with one Back entry and a centred message that fades in
 * and out with the screen's transition. LoadContent adds the Back entry to the base menu's
 * entries, and Draw draws the base menu first and then the message in its own sprite batch.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GP
{
    /// <summary>
    /// The "Other Games" page: a physics title, a line of text and a Back entry.
    /// </summary>
    internal class OtherGamesMenuScreen : MenuScreen
    {
        MenuEntry _backMenuEntry = new MenuEntry("Back");

        public OtherGamesMenuScreen()
            : base("Other Games", true, 5)
        {
            _positionTopMenuItem = Dashboard.menuItemTopLeft_CreditsMenuScreen;
        }

        public override void Initialize()
        {
            base.Initialize();

            _camera.ConfigureForMenuUsage();
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // Choosing Back calls the same OnCancel handler the screen uses for cancelling.
            _backMenuEntry.Selected += OnCancel;
            MenuEntries.Add(_backMenuEntry);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.SpriteFonts.MenuSpriteFont;
            const string message = "More games coming soon";

            // The menu is drawn first so the message lands on top of it.
            base.Draw(gameTime);

            Color textColor = Color.Wheat;
            // The message's alpha follows TransitionAlpha, so it fades together with the menu.
            textColor.A = TransitionAlpha;

            // Centred across the screen, below the title.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            // X is half the space left beside the text, which centres it. For example, a 1280
            // screen and a 400-wide message give X = 440. Y stays fixed at 300.
            spriteBatch.DrawString(font, message, new Vector2((Game1.ScreenX - font.MeasureString(message).X) / 2, 300), textColor);
            spriteBatch.End();
        }
    }
}
