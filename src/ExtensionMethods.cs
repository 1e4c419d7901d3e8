using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GP.Helpers;

namespace GP
{
    /// <summary>
    /// Small helpers used across the game.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Returns an entry picked at random; the list must not be empty.
        /// </summary>
        public static T GetRandomEntry<T>(this List<T> list)
        {
            return list[RandomHelper.NextInt(list.Count)];
        }

        /// <summary>
        /// Shows seconds as hours, minutes, seconds and tenths, e.g. 83.4 gives "00:01:23.4".
        /// </summary>
        public static string ToTimeStringHHMMSSs(this float seconds)
        {
            return ToTimeStringHHMMSSs(seconds, FloatToTimeStringSeparatorType.Colon);
        }

        /// <summary>
        /// Seconds are rounded to the nearest tenth, the precision the save file keeps. Letter
        /// gives "00h01m23.4s", Space gives "00 01 23.4".
        /// </summary>
        public static string ToTimeStringHHMMSSs(this float seconds, FloatToTimeStringSeparatorType separatorType)
        {
            int tenths = (int)Math.Round(seconds * 10.0);
            string format;
            switch (separatorType)
            {
                case FloatToTimeStringSeparatorType.Letter:
                    format = "{0:00}h{1:00}m{2:00}.{3}s";
                    break;
                case FloatToTimeStringSeparatorType.Space:
                    format = "{0:00} {1:00} {2:00}.{3}";
                    break;
                default:
                    format = "{0:00}:{1:00}:{2:00}.{3}";
                    break;
            }
            return string.Format(format, tenths / 36000, tenths / 600 % 60, tenths / 10 % 60, tenths % 10);
        }

        /// <summary>
        /// The expression part of a sprite-sheet frame name, e.g. "FearOfBomb".
        /// </summary>
        public static string ToTextureString(this ExpressionState state)
        {
            return state.ToString();
        }

        /// <summary>
        /// Splits text at spaces into lines of at most maxLineLength characters; a longer word
        /// gets a line of its own.
        /// </summary>
        public static List<string> WordWrapAsList(this string text, int maxLineLength)
        {
            List<string> lines = new List<string>();
            string line = string.Empty;
            foreach (string word in text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.Length > 0 && line.Length + 1 + word.Length > maxLineLength)
                {
                    lines.Add(line);
                    line = string.Empty;
                }
                line = line.Length == 0 ? word : line + " " + word;
            }
            lines.Add(line);
            return lines;
        }

        /// <summary>
        /// The corners in outline order: top left, top right, bottom right, bottom left.
        /// </summary>
        public static List<Vector2> GetPointList(this Rectangle rectangle)
        {
            return new List<Vector2>(4)
            {
                new Vector2(rectangle.Left, rectangle.Top),
                new Vector2(rectangle.Right, rectangle.Top),
                new Vector2(rectangle.Right, rectangle.Bottom),
                new Vector2(rectangle.Left, rectangle.Bottom)
            };
        }
    }
}
