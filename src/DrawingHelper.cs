using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GP
{
    /// <summary>
    /// Makes the plain textures drawn by code: bordered rectangles and gradients.
    /// </summary>
    public static class DrawingHelper
    {
        /// <summary>
        /// A rectangle filled with color inside a one-pixel border.
        /// </summary>
        public static Texture2D CreateRectangleTexture(GraphicsDevice graphicsDevice, int width, int height, Color color, Color borderColor)
        {
            return CreateRectangleTexture(graphicsDevice, width, height, 1, 0, 0, color, borderColor, color);
        }

        /// <summary>
        /// A rectangle whose fill runs from color at the top row to colorBottom at the bottom row,
        /// inside a border of borderWidth pixels. The outer transition fades the border in from
        /// transparent at the edge; the inner transition blends the border into the fill.
        /// </summary>
        public static Texture2D CreateRectangleTexture(GraphicsDevice graphicsDevice, int width, int height, int borderWidth,
            int borderInnerTransitionWidth, int borderOuterTransitionWidth, Color color, Color borderColor, Color colorBottom)
        {
            Color[] colors = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                Color fill = GetColorGradiant(color, colorBottom, (float)y / Math.Max(height - 1, 1));
                for (int x = 0; x < width; x++)
                {
                    // Distance in pixels to the nearest edge, 0 on the outermost pixels.
                    int edge = Math.Min(Math.Min(x, y), Math.Min(width - 1 - x, height - 1 - y));
                    Color pixel = fill;
                    if (edge < borderOuterTransitionWidth)
                    {
                        pixel = borderColor;
                        pixel.A = (byte)(borderColor.A * (edge + 1) / (borderOuterTransitionWidth + 1));
                    }
                    else if (edge < borderOuterTransitionWidth + borderWidth)
                    {
                        pixel = borderColor;
                    }
                    else if (edge < borderOuterTransitionWidth + borderWidth + borderInnerTransitionWidth)
                    {
                        pixel = GetColorGradiant(borderColor, fill,
                            (float)(edge - borderOuterTransitionWidth - borderWidth + 1) / (borderInnerTransitionWidth + 1));
                    }
                    colors[y * width + x] = pixel;
                }
            }
            Texture2D texture = new Texture2D(graphicsDevice, width, height);
            texture.SetData(colors);
            return texture;
        }

        /// <summary>
        /// One pixel wide, one row per pixel of height, from upperColor at the top to lowerColor at
        /// the bottom; drawn stretched over a rectangle.
        /// </summary>
        public static Texture2D CreateGradientTexture(GraphicsDevice graphicsDevice, int height, Color upperColor, Color lowerColor)
        {
            Color[] colors = new Color[height];
            for (int y = 0; y < height; y++)
                colors[y] = GetColorGradiant(upperColor, lowerColor, (float)y / Math.Max(height - 1, 1));
            Texture2D texture = new Texture2D(graphicsDevice, 1, height);
            texture.SetData(colors);
            return texture;
        }

        /// <summary>
        /// White, one pixel wide and size rows high, transparent at the top and opaque at the
        /// bottom; drawn tinted over the sky it blends the clear colour into the tint downwards.
        /// </summary>
        public static Texture2D CreateGradientTextureAlpha(GraphicsDevice graphicsDevice, int size)
        {
            return CreateGradientTexture(graphicsDevice, size, new Color(255, 255, 255, 0), Color.White);
        }

        public static Color GetColorGradiant(Color from, Color to, float amount)
        {
            return Color.Lerp(from, to, amount);
        }
    }
}
