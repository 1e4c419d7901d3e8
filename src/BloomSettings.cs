using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

/**
 * This class holds information on settings for different bloom effects.
 */

namespace GP
{
	/// <summary>
	/// Immutable bloom values. Every field is set once in the constructor.
	/// </summary>
	public class BloomSettings
	{
		public readonly string Name;
        public readonly float BloomThreshold;
        public readonly float BlurAmount;
        public readonly float BloomIntensity;
        public readonly float BaseIntensity;
        public readonly float BloomSaturation;
        public readonly float BaseSaturation;

		/// <summary>
		/// We store our settings as a collection of presets, so we can easily
		/// switch between different post-processing effects.
		/// </summary>
		public static BloomSettings[] PresetSettings = 
        {
            //BloomThreshold, BlurAmount, BloomIntensity, BaseIntensity, BloomSaturation, BaseSaturation, Name
		    new BloomSettings(0.5f, 0.5f,  0.1f,           0.9f,          1,              1,                "Bomb flash 01"),
		    new BloomSettings(0.4f, 2f,    0.5f,           0.5f,          2,              2,                "Used by HornSwaggleIslands"),
		    new BloomSettings(1,    5,     0.1f,           0.9f,          1,              1,                "Blur"),
        };

        /// <summary>
        /// Argument order matches the columns of the preset table, with the name last.
        /// </summary>
        public BloomSettings(float bloomThreshold,
            float blurAmount,
            float bloomIntensity,
            float baseIntensity,
            float bloomSaturation,
            float baseSaturation,
            string name)
        {
            Name = name;
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;
        }
    }
}
