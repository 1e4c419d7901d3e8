// Stand-in for ProjectMercury 3.x (a particle library that is not available): the renderers draw
// an effect's live particles with a SpriteBatch, additively blended, each fading out as it ages.
// MonoGame has no point sprites, so the point sprite renderer draws the same way and loads no shader.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectMercury.Renderers
{
    public abstract class Renderer
    {
        SpriteBatch _spriteBatch;

        public IGraphicsDeviceService GraphicsDeviceService { get; set; }

        public void LoadContent(ContentManager content)
        {
            _spriteBatch = new SpriteBatch(GraphicsDeviceService.GraphicsDevice);
        }

        /// <summary>Draws the effect in screen space.</summary>
        public void RenderEffect(ParticleEffect effect)
        {
            Matrix identity = Matrix.Identity;
            RenderEffect(effect, ref identity);
        }

        /// <summary>Draws the effect in world space, seen through the transform (the camera).</summary>
        public void RenderEffect(ParticleEffect effect, ref Matrix transform)
        {
            if (effect.Particles.Count == 0)
                return;

            Vector2 origin = new Vector2(effect.Texture.Width / 2f, effect.Texture.Height / 2f);
            _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, transform);
            foreach (ParticleEffect.Particle p in effect.Particles)
            {
                Color colour = effect.ReleaseColour;
                colour.A = (byte)(colour.A * (1 - p.Age / effect.Term));
                _spriteBatch.Draw(effect.Texture, p.Position, null, colour, 0, origin, effect.ReleaseScale, SpriteEffects.None, 0);
            }
            _spriteBatch.End();
        }
    }

    public class SpriteBatchRenderer : Renderer
    {
    }

    public class PointSpriteRenderer : Renderer
    {
        /// <summary>Kept only: the shader is not loaded.</summary>
        public string ShaderContentPath { get; set; }
    }
}
