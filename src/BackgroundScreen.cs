#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace GP
{
    /// <summary>
    /// Sits at the bottom of the stack under the menus and levels. The backdrop itself, the mascot
    /// interstitial, is painted by the ScreenManager under every screen, so this screen draws
    /// nothing of its own.
    /// </summary>
    class BackgroundScreen : GameScreen
    {
        /// <summary>
        /// Never covered, so the screens above it never make it transition off.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
        }
    }
}
