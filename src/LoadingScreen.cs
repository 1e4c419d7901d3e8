#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace GP
{
    /// <summary>
    /// Moves from one set of screens to another: every screen on the stack is told to exit, and
    /// once they have all gone the new screens are added. Nothing is drawn meanwhile, so the
    /// ScreenManager's mascot interstitial shows through.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        #region Fields

        private GameScreen[] _screensToLoad;

        #endregion

        #region Initialization

        private LoadingScreen(GameScreen[] screensToLoad)
        {
            _screensToLoad = screensToLoad;
        }

        /// <summary>
        /// Activates the loading screen. Every caller passes loadingIsSlow false: the new screens
        /// load at once, so the loading screen has nothing to show.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow, PlayerIndex? controllingPlayer, params GameScreen[] screensToLoad)
        {
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            screenManager.AddScreen(new LoadingScreen(screensToLoad), controllingPlayer);
        }

        #endregion

        #region Update

        /// <summary>
        /// Waits until this is the only screen left, then swaps itself for the new screens.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (ScreenManager.GetScreens().Length == 1)
            {
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in _screensToLoad)
                    ScreenManager.AddScreen(screen, ControllingPlayer);

                // Loading may have taken a while; the game must not try to catch up on it.
                ScreenManager.Game.ResetElapsedTime();
            }
        }

        /// <summary>
        /// No input while loading (the base would pause the game through a cursor this screen
        /// does not have).
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
        }

        public override void Draw(GameTime gameTime)
        {
        }

        #endregion
    }
}
