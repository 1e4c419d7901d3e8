// Stand-in for the drawing helpers of the Farseer Physics 2.x samples (LineBrush, CircleBrush and
// the debug view PhysicsSimulatorView), which are not available: plain own versions written from
// the game's calls. Constructors touch no GPU; Load makes the small textures.
using System;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FarseerGames.FarseerPhysics
{
    /// <summary>Draws straight lines of a given thickness and colour.</summary>
    public class LineBrush
    {
        readonly int _thickness;
        readonly Color _color;
        Texture2D _texture;

        public LineBrush(int thickness, Color color)
        {
            _thickness = thickness;
            _color = color;
        }

        public void Load(GraphicsDevice graphicsDevice)
        {
            _texture = new Texture2D(graphicsDevice, 1, 1);
            _texture.SetData(new[] { Color.White });
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 startPoint, Vector2 endPoint)
        {
            Vector2 line = endPoint - startPoint;
            spriteBatch.Draw(_texture, startPoint, null, _color, (float)Math.Atan2(line.Y, line.X),
                new Vector2(0f, 0.5f), new Vector2(line.Length(), _thickness), SpriteEffects.None, 0f);
        }
    }

    /// <summary>Draws a filled circle with a one-pixel border, centred on a point.</summary>
    public class CircleBrush
    {
        readonly int _radius;
        readonly Color _color, _borderColor;
        Texture2D _texture;

        public CircleBrush(int radius, Color color, Color borderColor)
        {
            _radius = radius;
            _color = color;
            _borderColor = borderColor;
        }

        public void Load(GraphicsDevice graphicsDevice)
        {
            int size = 2 * _radius + 1;
            Color[] data = new Color[size * size];
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    float distance = new Vector2(x - _radius, y - _radius).Length();
                    data[y * size + x] = distance <= _radius - 1 ? _color : distance <= _radius + 0.5f ? _borderColor : Color.Transparent;
                }
            }
            _texture = new Texture2D(graphicsDevice, size, size);
            _texture.SetData(data);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 position)
        {
            spriteBatch.Draw(_texture, position, null, Color.White, 0f, new Vector2(_radius, _radius), 1f, SpriteEffects.None, 0f);
        }
    }

    /// <summary>Debug view: outlines every geom when EnableEdgeView is set. It has no performance panel.</summary>
    public class PhysicsSimulatorView
    {
        readonly PhysicsSimulator _physicsSimulator;
        readonly LineBrush _edgeBrush = new LineBrush(1, Color.Black);

        public PhysicsSimulatorView(PhysicsSimulator physicsSimulator)
        {
            _physicsSimulator = physicsSimulator;
        }

        /// <summary>Kept for the callers; no performance panel is drawn.</summary>
        public Vector2 PerformancePanelTopLeftOffset { get; set; }
        public bool EnableEdgeView { get; set; }

        public void LoadContent(GraphicsDevice graphicsDevice, ContentManager content)
        {
            _edgeBrush.Load(graphicsDevice);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (!EnableEdgeView)
                return;
            foreach (Geom geom in _physicsSimulator.GeomList)
            {
                Vertices outline = geom.WorldVertices;
                for (int i = 0; i < outline.Count; i++)
                    _edgeBrush.Draw(spriteBatch, outline[i], outline[(i + 1) % outline.Count]);
            }
        }
    }
}
