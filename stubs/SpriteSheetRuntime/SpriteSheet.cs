// Replacement for the runtime of the XNA SpriteSheet sample (SpriteSheetRuntime), which is not
// available: one texture holding many named sprites. Content/SpriteSheet.xnb is written by
// src/Content/write_xnb.py: the texture (a nested Texture2D object), then a count and, per sprite,
// its name and x, y, width, height in the texture.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    /// <summary>
    /// A texture and the named source rectangles of the sprites inside it.
    /// </summary>
    public class SpriteSheet
    {
        readonly Dictionary<string, Rectangle> _sourceRectangles;

        internal SpriteSheet(Texture2D texture, Dictionary<string, Rectangle> sourceRectangles)
        {
            Texture = texture;
            _sourceRectangles = sourceRectangles;
        }

        /// <summary>The texture that holds every sprite.</summary>
        public Texture2D Texture { get; }

        /// <summary>Where the named sprite lies in Texture; an unknown name throws.</summary>
        public Rectangle SourceRectangle(string spriteName)
        {
            return _sourceRectangles[spriteName];
        }
    }

    /// <summary>
    /// Reads a SpriteSheet from its xnb file.
    /// </summary>
    public class SpriteSheetReader : ContentTypeReader<SpriteSheet>
    {
        protected override SpriteSheet Read(ContentReader input, SpriteSheet existingInstance)
        {
            Texture2D texture = input.ReadObject<Texture2D>();
            int count = input.ReadInt32();
            Dictionary<string, Rectangle> sourceRectangles = new Dictionary<string, Rectangle>(count);
            for (int i = 0; i < count; i++)
            {
                string name = input.ReadString();
                sourceRectangles.Add(name, new Rectangle(input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32()));
            }
            return new SpriteSheet(texture, sourceRectangles);
        }
    }
}
