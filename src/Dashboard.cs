using Microsoft.Xna.Framework;

namespace GP
{
    /// <summary>
    /// Layout, colours and tuning values shared by the screens. Positions are in the 1280x720
    /// screen; menu positions are where the first entry's text starts, vertically centred.
    /// </summary>
    public static class Dashboard
    {
        #region Menus

        public static readonly Vector2 menuItemTopLeft = new Vector2(520, 250);
        public static readonly Vector2 menuItemTopLeft_PressStartMenuScreen = new Vector2(470, 330);
        public static readonly Vector2 menuItemTopLeft_MainMenuScreen = new Vector2(540, 280);
        public static readonly Vector2 menuItemTopLeft_PauseMenuScreen = new Vector2(520, 220);
        public static readonly Vector2 menuItemTopLeft_HowToPlayMenuScreen = new Vector2(120, 660);
        public static readonly Vector2 menuItemTopLeft_ControlsMenuScreen = new Vector2(150, 670);
        public static readonly Vector2 menuItemTopLeft_CreditsMenuScreen = new Vector2(560, 625);
        /// <summary>
        /// The Back entry, at the foot of the right-hand panel.
        /// </summary>
        public static readonly Vector2 menuItemTopLeft_LevelsMenuScreen = new Vector2(900, 620);
        /// <summary>
        /// Centre of the first level button; the grid is five columns 102 apart, two rows a page.
        /// </summary>
        public static readonly Vector2 menuItemTopLeft_LevelsMenuScreenLevels = new Vector2(270, 330);

        public static readonly Rectangle levelsMenu_PanelRect = new Rectangle(64, 254, 1157, 450);
        public static readonly Vector2 levelsMenu_PanelBorderTopLeft = new Vector2(64, 254);
        public static readonly Vector2 levelsMenu_PanelIcon = new Vector2(1150, 320);
        public static readonly Vector2 levelsMenu_PanelThumbnailCentre = new Vector2(970, 500);
        public static readonly Vector2 levelsMenu_ScrollbarTop = new Vector2(700, 300);
        public static readonly Vector2 levelsMenu_ScrollbarBottom = new Vector2(700, 460);
        public static readonly Color levelsMenu_PanelColor = new Color(255, 255, 255, 200);
        public static readonly Color levelsMenu_BigPanelColor = new Color(0, 0, 0, 140);

        public static readonly Color MenuTitleColor = Color.Wheat;
        public static readonly Color MenuEntrySelected = Color.Orange;
        public static readonly Color PopupTextColor = Color.White;
        public static readonly Color ColorGold = Color.Gold;
        public static readonly Color ColorSilver = Color.Silver;
        public static readonly Color ColorBronze = new Color(205, 127, 50);

        /// <summary>
        /// Letter-block colours, top and bottom of each block; menu titles shade from the left
        /// pair to the right pair.
        /// </summary>
        public static readonly Color LetterTopLeft = new Color(255, 236, 150);
        public static readonly Color LetterBottomLeft = new Color(235, 140, 40);
        public static readonly Color LetterTopRight = new Color(200, 225, 255);
        public static readonly Color LetterBottomRight = new Color(60, 110, 200);

        /// <summary>
        /// Seconds a held A, B or Y takes to count as another press.
        /// </summary>
        public const float autoRepeatButtonTime = 0.5f;

        #endregion

        #region Gameplay

        public static readonly Color SkyColor = new Color(135, 206, 235);
        public static readonly Rectangle SkyRectangle = new Rectangle(0, 0, 1280, 720);

        /// <summary>
        /// Where the level clock is drawn (centred): the level title's place, which it takes over.
        /// </summary>
        public static readonly Vector2 HUD_PlayTimerLocation = new Vector2(633, 110);

        public static readonly Color ThresholdLineColor = Color.Yellow;
        public static readonly Color ThresholdLineBorderColor = new Color(120, 100, 0, 180);

        /// <summary>
        /// The level editor's default fill; items left at it take GameDefaultPrimitiveColor.
        /// </summary>
        public static readonly Color GleedDefaultPrimitiveColor = new Color(192, 0, 192, 145);
        public static readonly Color GameDefaultPrimitiveColor = new Color(150, 110, 70);
        public static readonly Color GameDefaultPrimitiveBorderColor = new Color(70, 50, 30);

        /// <summary>
        /// Upward kick given to a flipper when its button is pressed.
        /// </summary>
        public static readonly Vector2 FlipperForceDefault = new Vector2(0, -30000);

        /// <summary>
        /// Seconds between a gerbil's expression and splash checks.
        /// </summary>
        public const float DelayBetweenExpressionSets = 0.2f;

        /// <summary>
        /// The cursor stays on the screen.
        /// </summary>
        public static readonly Vector2 CursorTopLeftClamp = new Vector2(0, 0);
        public static readonly Vector2 CursorBottomRightClamp = new Vector2(1280, 720);

        /// <summary>
        /// Camera position is the world point at the top left of the screen. A landscape level is
        /// the screen, and the view follows the cursor up to 100 to either side, far enough to
        /// read the tutorial texts that begin left of 0; a portrait level scrolls down with the
        /// cursor to show Y 0 to 1080.
        /// </summary>
        public static readonly Vector2 CameraTopLeftClamp_Landscape = new Vector2(-100, 0);
        public static readonly Vector2 CameraBottomRightClamp_Landscape = new Vector2(100, 0);
        public static readonly Vector2 CameraTopLeftClamp_Portrait = Vector2.Zero;
        public static readonly Vector2 CameraBottomRightClamp_Portrait = new Vector2(0, 360);

        /// <summary>
        /// Bodies leaving this box are removed. It holds the whole level with room above for
        /// blocks thrown up and below for the threshold zone, which reaches Y 1100.
        /// </summary>
        public static readonly Vector2 CullMin = new Vector2(-400, -1600);
        public static readonly Vector2 CullMax = new Vector2(1680, 1400);

        /// <summary>
        /// Off-screen markers: a gerbil outside the trigger rectangle (the screen) gets a marker
        /// on the edge of the display rectangle, which has the same proportions.
        /// </summary>
        public static readonly Rectangle RectTrigger = new Rectangle(0, 0, 1280, 720);
        public static readonly Rectangle RectDisplay = new Rectangle(32, 18, 1216, 684);

        #endregion
    }
}
