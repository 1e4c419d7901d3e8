/*
 * Maps how far a seven-step bounce has progressed to a scale, and early on a fade: the sprite
 * starts small and faint, overshoots to 1.1, settles at 0.9 and ends at full size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GP
{
    public static class AnimationHelper
    {
        public static void GetBounce_AlphaAndScale(float timeRemaining,
                                             float totalTime, ref byte drawAlpha,
                                             ref Vector2 scale)
        {
            float timeElapsed = totalTime - timeRemaining;
            float stepTime = totalTime / 7f;

            // Truncated step index: with totalTime 7 and timeRemaining 3.5, stepTime is 1 and n is
            // 3, giving scale 1.1.
            int n = (int)(timeElapsed / stepTime);

            if (n <= 1)
            {
                // The caller's alpha is scaled in place; when n is 3 or more it is left unchanged.
                drawAlpha = (byte)(drawAlpha * 0.4f);
                scale = new Vector2(0.4f, 0.4f);
            }
            else if (n == 2)
            {
                drawAlpha = (byte)(drawAlpha * 0.8f);
                scale = new Vector2(0.6f, 0.6f);
            }
            else if (n == 3 || n == 4)
            {
                scale = new Vector2(1.1f, 1.1f);
            }
            else if (n == 5 || n == 6)
            {
                scale = new Vector2(0.9f, 0.9f);
            }
            else
            {
                scale = Vector2.One;
            }
        }
    }
}
