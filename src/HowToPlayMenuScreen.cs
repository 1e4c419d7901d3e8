/*
 * Shows a "Hints & Tips" screen with a physics-driven title, a single Back entry and a fixed block
 * of tips text that fades with the screen transition. Choosing Back, or pressing cancel, exits
 * through the base class's OnCancel.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GP.Audio;

namespace GP
{
    class HowToPlayMenuScreen : MenuScreen
    {
        MenuEntry _backMenuEntry = new MenuEntry("Back");

        /// <summary>
        /// Uses the three-argument base constructor, so the title is built from physics letter
        /// blocks with gerbil action and a 7-second first bomb delay. The 7 passed here is
        /// lettersToShadeOnLeft.
        /// </summary>
        public HowToPlayMenuScreen() 
            : base("Hints & Tips", true, 7)
        {
            _positionTopMenuItem = Dashboard.menuItemTopLeft_HowToPlayMenuScreen;
        }

        public override void Initialize()
        {
            base.Initialize();
            
            _camera.ConfigureForMenuUsage();
        }
        public override void LoadContent()
        {
            base.LoadContent();

            _backMenuEntry.Selected += OnCancel;

            MenuEntries.Add(_backMenuEntry);
        }
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            // Clearing ControllingPlayer before the base handles input lets any player move or
            // exit here, because the base then records whichever player pressed.
            ControllingPlayer = null;
            base.HandleInput(input, gameTime);
        }
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            SpriteFont helpFont = this.ScreenManager.SpriteFonts.MenuSpriteFont;

            // The base draws the title, actors and menu entries first, so the tips text is drawn
            // over them.
            base.Draw(gameTime);

            string text = @"
- You can place more than one bomb on screen at a time ;)
- Rapidly place bombs on the same spot for extra power.
- If you place a bomb on the center of a gerbil, it isn't
  going to fly very far.  Place it near the edge instead.
- You can travel inside green pipes.
- Lots more tips at www.game-tips.example";

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            float helpLetterScale = 0.79f;
            Color helpTextColor = Color.LightBlue;
            // Alpha falls from full at TransitionPosition 0 to zero at 1. For example, 0.5 takes
            // LightBlue's 255 down to 127.
            helpTextColor.A = (byte)((1.0f - TransitionPosition) * helpTextColor.A);
            spriteBatch.DrawString(helpFont, text, new Vector2(120, 235), helpTextColor, 0, Vector2.Zero, helpLetterScale, SpriteEffects.None, 0);
            
            spriteBatch.End();
        }
    }
}
