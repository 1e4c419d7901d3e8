using System;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GP
{
    /// <summary>
    /// Draws a message of several lines in the menu font, in which the marks "[A]", "[B]", "[X]"
    /// and "[Y]" are drawn as controller buttons in the buttons font.
    /// </summary>
    public class SpriteBatchTexts
    {
        private SpriteFonts _spriteFonts;

        public void LoadContent(ContentManager content, ScreenManager screenManager)
        {
            _spriteFonts = screenManager.SpriteFonts;
        }

        /// <summary>
        /// Text goes in textColor and the button marks in fadeColor. Each mark takes the width the
        /// menu font gives "[A]", so the message keeps the size measured with that font.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, string text, Vector2 position, Color textColor, Color fadeColor)
        {
            SpriteFont font = _spriteFonts.MenuSpriteFont;
            SpriteFont buttonsFont = _spriteFonts.ButtonsSpriteFont;
            // The button marks are scaled to the height of a text line.
            float buttonScale = (float)font.LineSpacing / buttonsFont.LineSpacing;

            foreach (string line in text.Split('\n'))
            {
                Vector2 partPosition = position;
                foreach (string part in Regex.Split(line, @"(\[[ABXY]\])"))
                {
                    Vector2 partSize = font.MeasureString(part);
                    if (part.Length == 3 && part[0] == '[' && part[2] == ']')
                    {
                        string button = _spriteFonts.GetStringForButton((Buttons)Enum.Parse(typeof(Buttons), part.Substring(1, 1)));
                        Vector2 buttonSize = buttonsFont.MeasureString(button) * buttonScale;
                        spriteBatch.DrawString(buttonsFont, button, partPosition + new Vector2((partSize.X - buttonSize.X) / 2, 0),
                            fadeColor, 0, Vector2.Zero, buttonScale, SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.DrawString(font, part, partPosition, textColor);
                    }
                    partPosition.X += partSize.X;
                }
                position.Y += font.LineSpacing;
            }
        }
    }
}
