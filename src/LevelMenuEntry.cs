/*
 * Menu entry for one level on a LevelsMenuScreen. It draws a status icon inside a small bordered
 * box, and while selected it also draws a details panel with the level's title, status, best time,
 * medal target times and thumbnail. Load takes the screen and the thumbnail and caches the
 * thumbnail's centred origin, the wrapped title and the best-time text, which SplitMessage breaks
 * into two lines that fit the panel. Draw reads the level's status from the screen manager's
 * LevelRepository on every call, so icons and medal colours follow the current status without
 * reloading. Both methods cast the screen to LevelsMenuScreen.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;
#endregion

namespace GP
{
    /// <summary>
    /// Helper class represents a level menu entry. This is similar to the normal
    /// MenuEntry class, except it draws the level's status icon and, when selected,
    /// a panel with the level's details.
    /// </summary>
    internal class LevelMenuEntry : MenuEntry
    {
        #region Fields

        /// <summary>
        /// Set on each Draw from the level status; a status with no matching case keeps the icon
        /// from an earlier call.
        /// </summary>
        private Texture2D _icon;

        private Texture2D _thumbnail;
        private Vector2 _origin;
        private string _bestTimeLine1 = null;
        private string _bestTimeLine2 = null;
        /// <summary>
        /// X where the second best-time line starts, chosen by SplitMessage so that the line ends
        /// at a fixed right edge.
        /// </summary>
        private float _bestTimeLine2_XStartCoord;
        /// <summary>
        /// Scale for all panel text; SplitMessage measures with the same factor, so its widths
        /// match what Draw renders.
        /// </summary>
        private float _panelTextScale = 0.8f;

        #endregion      

       
        #region Initialization


        /// <summary>
        /// Constructs a new level menu entry.
        /// </summary>
        public LevelMenuEntry(string levelName, int levelNumber, bool centerHorizontally)
            : base(levelName, levelNumber, centerHorizontally)
        {
           
        }

        #endregion






        #region Update and Draw


        /// <summary>
        /// Gets the height of the menu entry.
        /// </summary>
        public override int GetHeight(MenuScreen screen)
        {		    
            // Font line spacing plus 48 pixels for the icon box; a line spacing of 30 gives 78.
            return screen.ScreenManager.SpriteFonts.MenuSpriteFont.LineSpacing + 48;
        }

        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public override void Draw(MenuScreen menuScreen, Vector2 position, bool isSelected, GameTime gameTime)
        {
            // The cast throws InvalidCastException if the entry sits on any other MenuScreen type.
            LevelsMenuScreen levelsMenuScreen = (LevelsMenuScreen)menuScreen;
            SpriteFont sf = levelsMenuScreen.ScreenManager.SpriteFonts.MenuSpriteFont;
            SpriteBatch sb = levelsMenuScreen.ScreenManager.SpriteBatch;
            ScreenManager sm = levelsMenuScreen.ScreenManager;

            // Looked up on every frame, so a status change shows without calling Load again.
            LevelCompletionStatus status = levelsMenuScreen.ScreenManager.LevelRepository.GetLevelStatus(this.Level);



            switch (status)
            {
                case LevelCompletionStatus.Locked:
                    _icon = levelsMenuScreen.LevelLockedTexture;
                    break;
                case LevelCompletionStatus.Unlocked:
                    _icon = levelsMenuScreen.LevelUnlockedTexture;
                    break;
                case LevelCompletionStatus.Completed:
                    _icon = levelsMenuScreen.LevelCompletedTexture;
                    break;
                case LevelCompletionStatus.Completed_Gold:
                    _icon = levelsMenuScreen.ScreenManager.LevelBadge_Gold;
                    break;
                case LevelCompletionStatus.Completed_Silver:
                    _icon = levelsMenuScreen.ScreenManager.LevelBadge_Silver;
                    break;
                case LevelCompletionStatus.Completed_Bronze:
                    _icon = levelsMenuScreen.ScreenManager.LevelBadge_Bronze;
                    break;              
                default:
                    break;
            }
        
            Color color = Color.White;            
            // Fades with the screen transition: at TransitionPosition 0.25 and a panel alpha of
            // 200 this is (1 - 0.25) * 200 = 150. Only the border uses it.
            color.A = (byte)((1.0f - levelsMenuScreen.TransitionPosition) *Dashboard.levelsMenu_PanelColor.A);

            // The box is 82 by 106 pixels, with its top-left 40 pixels left of and above the entry
            // position; at (100, 200) it spans x 60 to 142 and y 160 to 266.
            Rectangle rect = new Rectangle((int)position.X - 40, (int)position.Y-40, 82, 106);

            Color borderColor;
            if (isSelected)
            {
                borderColor = Color.Red;
            }
            else
            {
                borderColor = Color.White;
            }
            borderColor.A = color.A;

            if (isSelected)
            {
                sb.Draw(levelsMenuScreen.LevelPanelBorderSmallSelected, rect, borderColor);
            }
            else
            {
                sb.Draw(levelsMenuScreen.LevelPanelBorderSmall, rect, borderColor);
            }
          
            Color labelcolor = Color.White;
            labelcolor.A = levelsMenuScreen.TransitionAlpha;

            float labelRotation = 0;
            // _selectionFade grows the icon: at a fade of 1 the scale rises by 20 percent.
            float labelGrow = 0.2f * _selectionFade;

            float scale;
            float panelIconAlpha;
            float panelIconScale;
            Vector2 center;

            // Medal icons are drawn larger and at a different offset. Here "panelIconAlpha" is the
            // alpha factor for the panel icon and "panelIconScale" is its scale.
            if (status == LevelCompletionStatus.Completed_Bronze || status == LevelCompletionStatus.Completed_Silver || status == LevelCompletionStatus.Completed_Gold)
            {
                scale = 0.45f;
                panelIconScale = 1.5f;
                panelIconAlpha = 0.7f;
                // At full selection fade, a medal icon is drawn at 0.45 * 1.2 = 0.54.
                scale *= (1.0f + labelGrow);
          
                // Used as the texture origin, the point that lands on position, so a larger X
                // moves the icon left. With a text width of 100 at scale 0.54, X is 100 / 2 * 0.54
                // + 52 = 79.
                center = new Vector2(sf.MeasureString(this._text).X / 2.0f * scale + 52, -5);
            }
            else
            {
                scale = 0.3f;
                panelIconScale = 1.0f;
                panelIconAlpha = 0.5f;
                scale *= (1.0f + labelGrow);
            
                // Non-medal icons use offsets 55 and -35, so at the same text width they sit
                // further left and lower than medal icons.
                center = new Vector2(sf.MeasureString(this._text).X / 2.0f * scale + 55, -35);
            }




            levelsMenuScreen.ScreenManager.SpriteBatch.Draw(_icon, position, null, labelcolor,
                        labelRotation, center, scale, SpriteEffects.None, 1.0f);


            #region Draw Panel Contents
            // Details panel, drawn only for the selected entry, at fixed screen positions shared
            // by all entries.
            if (isSelected)
            {
                Color textColor = Dashboard.MenuEntrySelected;
                // The colours are rebuilt with the transition alpha, so panel text fades with the
                // screen.
                textColor = new Color(textColor.R, textColor.G, textColor.B, levelsMenuScreen.TransitionAlpha);

                Color titleColor = Dashboard.MenuTitleColor;
                titleColor = new Color(titleColor.R, titleColor.G, titleColor.B, levelsMenuScreen.TransitionAlpha);

                Color iconColor = Color.White;
                // The panel icon is semi-transparent: at a transition alpha of 255, a medal gets
                // 178 and any other icon gets 127.
                iconColor.A = (byte)(levelsMenuScreen.TransitionAlpha * panelIconAlpha);
                
                // The origin is recentred so the larger panel icon is centred on
                // levelsMenu_PanelIcon.
                center = new Vector2(_icon.Width / 2, _icon.Height / 2);

                levelsMenuScreen.ScreenManager.SpriteBatch.Draw(_icon, Dashboard.levelsMenu_PanelIcon, null, iconColor,
                        0, center, panelIconScale, SpriteEffects.None, 1.0f);
                
                int lineSpacer = 40;
                Vector2 pos = new Vector2(750, 290);

                // The first wrapped title line is always drawn, so the list needs at least one
                // element; a second line goes 0.83 * 40 = 33.2 pixels lower.
                sb.DrawString(levelsMenuScreen.ScreenManager.SpriteFonts.MenuSpriteFont, _textLongWordWrapped[0], pos, titleColor, 0, Vector2.Zero, _panelTextScale, SpriteEffects.None, 1);
                if (_textLongWordWrapped.Count >= 2)
                {
                    sb.DrawString(levelsMenuScreen.ScreenManager.SpriteFonts.MenuSpriteFont, _textLongWordWrapped[1], new Vector2(pos.X, pos.Y + lineSpacer * 0.83f), titleColor, 0, Vector2.Zero, _panelTextScale, SpriteEffects.None, 1);
                }
                // The status text goes two spacings down, at y 370, whether the title took one
                // line or two.
                pos.Y += (lineSpacer * 2);

                string msg = levelsMenuScreen.ScreenManager.LevelRepository.GetLevelStatusDisplayString(this.Level);               
                
                levelsMenuScreen.ScreenManager.SpriteBatch.DrawString(levelsMenuScreen.ScreenManager.SpriteFonts.MenuSpriteFont, msg, pos, textColor, 0, Vector2.Zero, _panelTextScale, SpriteEffects.None, 1);

                // Best-time lines start at (100, 515); the second line is 30 pixels lower, at the
                // X chosen by SplitMessage.
                Vector2 bestTimePos = new Vector2(100, 515);

                if (_bestTimeLine1 != null)
                {
                    sb.DrawString(sf, _bestTimeLine1, bestTimePos, textColor, 0, Vector2.Zero, _panelTextScale, SpriteEffects.None, 1);
                }
                if (_bestTimeLine2 != null)
                {
                    Vector2 line2Pos = new Vector2(_bestTimeLine2_XStartCoord, bestTimePos.Y + 30);
                    sb.DrawString(sf, _bestTimeLine2, line2Pos, textColor, 0, Vector2.Zero, _panelTextScale, SpriteEffects.None, 1);
                }

                // Only medal statuses draw the level time again, 101 pixels right of the first
                // best-time line and in that medal's colour.
                Vector2 bestTimePos2 = new Vector2(bestTimePos.X + 101, bestTimePos.Y);
                if (status == LevelCompletionStatus.Completed_Bronze)
                {
                    levelsMenuScreen.ScreenManager.SpriteBatch.DrawString(levelsMenuScreen.ScreenManager.SpriteFonts.MenuSpriteFont, levelsMenuScreen.ScreenManager.LevelRepository.GetLevelTime(this.Level), bestTimePos2, Dashboard.ColorBronze, 0, Vector2.Zero, _panelTextScale, SpriteEffects.None, 1);
                }
                else if (status == LevelCompletionStatus.Completed_Silver)
                {
                    levelsMenuScreen.ScreenManager.SpriteBatch.DrawString(levelsMenuScreen.ScreenManager.SpriteFonts.MenuSpriteFont, levelsMenuScreen.ScreenManager.LevelRepository.GetLevelTime(this.Level), bestTimePos2, Dashboard.ColorSilver, 0, Vector2.Zero, _panelTextScale, SpriteEffects.None, 1);
                }
                else if (status == LevelCompletionStatus.Completed_Gold)
                {
                    levelsMenuScreen.ScreenManager.SpriteBatch.DrawString(levelsMenuScreen.ScreenManager.SpriteFonts.MenuSpriteFont, levelsMenuScreen.ScreenManager.LevelRepository.GetLevelTime(this.Level), bestTimePos2, Dashboard.ColorGold, 0, Vector2.Zero, _panelTextScale, SpriteEffects.None, 1);
                }

                // The gold target row goes at y 555 and the silver row at 595, 40 pixels apart.
                bestTimePos.Y += lineSpacer;
                // The run of spaces leaves room for the badge drawn 60 pixels into the row at 0.4
                // scale.
                msg = "For    beat " + levelsMenuScreen.ScreenManager.LevelRepository.GetLevelMedalTargetTimeGold(this.Level);
                
                levelsMenuScreen.ScreenManager.SpriteBatch.DrawString(levelsMenuScreen.ScreenManager.SpriteFonts.MenuSpriteFont, msg, bestTimePos, textColor, 0, Vector2.Zero, _panelTextScale, SpriteEffects.None, 1);
                
                float badgeScale = 0.4f;
                Vector2 badgeOffset = new Vector2(60.0f, -2.0f);

                
                // Tinted with textColor, so the badge takes the selected-text colour and the
                // transition alpha.
                sb.Draw(sm.LevelBadge_Gold, new Vector2(bestTimePos.X + badgeOffset.X, bestTimePos.Y + badgeOffset.Y), null, textColor, 0, Vector2.Zero, badgeScale, SpriteEffects.None, 1);

                bestTimePos.Y += lineSpacer;
                msg = "For    beat " + levelsMenuScreen.ScreenManager.LevelRepository.GetLevelMedalTargetTimeSilver(this.Level);

                levelsMenuScreen.ScreenManager.SpriteBatch.DrawString(levelsMenuScreen.ScreenManager.SpriteFonts.MenuSpriteFont, msg, bestTimePos, textColor, 0, Vector2.Zero, _panelTextScale, SpriteEffects.None, 1);
                sb.Draw(sm.LevelBadge_Silver, new Vector2(bestTimePos.X + badgeOffset.X, bestTimePos.Y + badgeOffset.Y), null, textColor, 0, Vector2.Zero, badgeScale, SpriteEffects.None, 1);

                Color thumbnailColor = Color.White;
                Color thumbnailBorderColor = Color.LightGray;
                Color thumbnailBorderColor2 = Color.DarkGray;

                // Two nested frames are drawn outer first, then inner, then the thumbnail, each
                // covering the middle of the one before. This leaves a 2-pixel dark ring around a
                // 3-pixel light ring; a 100 by 80 thumbnail gets a 106 by 86 inner and a 110 by 90
                // outer rectangle.
                int borderSize = 3;
                int borderSize2 = 2;
                
                thumbnailColor.A = levelsMenuScreen.TransitionAlpha;
                thumbnailBorderColor.A = levelsMenuScreen.TransitionAlpha;
                thumbnailBorderColor2.A = levelsMenuScreen.TransitionAlpha;

                // Without a thumbnail, _origin is never set and the frames are skipped.
                if (_thumbnail != null)
                {
                    // The top-left is the panel centre minus the thumbnail origin minus the
                    // border, which matches where the centred thumbnail is drawn.
                    Rectangle thumbArea = new Rectangle((int)(Dashboard.levelsMenu_PanelThumbnailCentre.X - _origin.X - borderSize), (int)(Dashboard.levelsMenu_PanelThumbnailCentre.Y - _origin.Y - borderSize), _thumbnail.Width + 2 * borderSize, _thumbnail.Height + 2 * borderSize);
                    Rectangle thumbArea2 = new Rectangle((int)(Dashboard.levelsMenu_PanelThumbnailCentre.X - _origin.X - borderSize - borderSize2), (int)(Dashboard.levelsMenu_PanelThumbnailCentre.Y - _origin.Y - borderSize - borderSize2), _thumbnail.Width + 2 * (borderSize + borderSize2), _thumbnail.Height + 2 * (borderSize + borderSize2));

                    levelsMenuScreen.ScreenManager.SpriteBatch.Draw(levelsMenuScreen.ScreenManager.blankTexture, thumbArea2, thumbnailBorderColor2);
                    levelsMenuScreen.ScreenManager.SpriteBatch.Draw(levelsMenuScreen.ScreenManager.blankTexture, thumbArea, thumbnailBorderColor);
                    levelsMenuScreen.ScreenManager.SpriteBatch.Draw(_thumbnail, Dashboard.levelsMenu_PanelThumbnailCentre, null, thumbnailColor, 0, _origin, 1.0f, SpriteEffects.None, 1.0f);
                }
              
            }
            #endregion

            // Base drawing runs after the icon and the panel.
            base.Draw(levelsMenuScreen, position, isSelected, gameTime);
        }
        



        /// <summary>
        /// Caches per-entry data for the selected panel: the thumbnail and its origin, the wrapped
        /// title, and the two best-time lines.
        /// </summary>
        public void Load(MenuScreen menuScreen, Texture2D thumbnailTexture)
        {
            LevelsMenuScreen levelsMenuScreen = (LevelsMenuScreen)menuScreen;
            SpriteFont titleFont = levelsMenuScreen.ScreenManager.SpriteFonts.MenuSpriteFont;

            this._thumbnail = thumbnailTexture;

            if (_thumbnail != null)
            {
                // Integer division: a 101-pixel-wide thumbnail gets an origin X of 50.
                _origin = new Vector2(_thumbnail.Width / 2, _thumbnail.Height / 2);
            }

            // Level numbers start at 1, so level 1 reads LevelList[0].
            string title = levelsMenuScreen.ScreenManager.LevelRepository.LevelList[this.Level - 1];

            _textLongWordWrapped = title.WordWrapAsList(20); 

            string completedBy = levelsMenuScreen.ScreenManager.LevelRepository.GetLevelCompletedByName(this.Level);

            string msg = "Best: " + levelsMenuScreen.ScreenManager.LevelRepository.GetLevelTime(this.Level) + " by " + completedBy;                          
                  
            _bestTimeLine1 = null;
            _bestTimeLine2 = null;
            SplitMessage(msg, 630, titleFont, ref _bestTimeLine1, ref _bestTimeLine2, ref _bestTimeLine2_XStartCoord);
        }


        private void SplitMessage(string wholeMessage, float maxWidth, SpriteFont sf, ref string line1, ref string line2, ref float line2_X)
        {
            line1 = wholeMessage;
            line2 = null;
            // 400 is the start X kept when no second line is needed.
            line2_X = 400;

            // Measured at panel scale because Draw renders at that scale.
            Vector2 size = sf.MeasureString(line1) * _panelTextScale;
            int charsToUse = line1.Length;
            int count = 0;

            while (size.X > maxWidth)
            {
                line1 = wholeMessage.Substring(0, charsToUse - 1);
                line2 = wholeMessage.Substring(charsToUse - 1);
                size = sf.MeasureString(line1) * _panelTextScale;
                charsToUse = line1.Length;
                count++;

                if (count > 100) //safety!
                {
                    break;
                }
            }

            if (line2 != null)
            {
                Vector2 size2 = sf.MeasureString(line2) * _panelTextScale;
                line2_X = (maxWidth - size2.X) + 95;
            }
        }

      
        #endregion
    }
}
