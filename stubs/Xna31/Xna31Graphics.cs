// XNA 3.1 graphics members that MonoGame (the XNA 4.0 API) does not have. Each one hands on to
// the MonoGame member that does the same work, so the game's XNA 3.1 call sites stay as written.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>XNA 3.1 sprite blending; see the Begin extension for the MonoGame blend state.</summary>
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive
    }

    /// <summary>XNA 3.1 device-state saving; MonoGame's SpriteBatch always sets its own state.</summary>
    public enum SaveStateMode
    {
        None
    }

    /// <summary>XNA 3.1 shader model.</summary>
    public enum ShaderProfile
    {
        PS_2_0
    }

    /// <summary>
    /// XNA 3.1 texture the back buffer is resolved into (GraphicsDevice.ResolveBackBuffer).
    /// </summary>
    public class ResolveTexture2D : Texture2D
    {
        internal Color[] BackBufferData;

        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, numberLevels != 1, format)
        {
        }
    }

    public static class Xna31GraphicsExtensions
    {
        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            Begin(spriteBatch, blendMode, sortMode, stateMode, Matrix.Identity);
        }

        /// <summary>
        /// XNA 3.1 blended without premultiplied alpha: AlphaBlend is MonoGame's NonPremultiplied,
        /// None is Opaque.
        /// </summary>
        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode, Matrix transformMatrix)
        {
            BlendState blendState = BlendState.NonPremultiplied;
            if (blendMode == SpriteBlendMode.Additive)
                blendState = BlendState.Additive;
            else if (blendMode == SpriteBlendMode.None)
                blendState = BlendState.Opaque;

            spriteBatch.Begin(sortMode, blendState, null, null, null, null, transformMatrix);
        }

        /// <summary>XNA 4.0 has no effect-wide Begin; passes are applied one by one.</summary>
        public static void Begin(this Effect effect)
        {
        }

        public static void End(this Effect effect)
        {
        }

        public static void Begin(this EffectPass pass)
        {
            pass.Apply();
        }

        public static void End(this EffectPass pass)
        {
        }

        /// <summary>MonoGame has a single render-target slot in this form.</summary>
        public static void SetRenderTarget(this GraphicsDevice graphicsDevice, int renderTargetIndex, RenderTarget2D renderTarget)
        {
            graphicsDevice.SetRenderTarget(renderTarget);
        }

        /// <summary>In XNA 4.0 a render target is itself the texture.</summary>
        public static Texture2D GetTexture(this RenderTarget2D renderTarget)
        {
            return renderTarget;
        }

        /// <summary>Copies what has been drawn to the back buffer so far into the texture.</summary>
        public static void ResolveBackBuffer(this GraphicsDevice graphicsDevice, ResolveTexture2D resolveTexture)
        {
            if (resolveTexture.BackBufferData == null)
                resolveTexture.BackBufferData = new Color[resolveTexture.Width * resolveTexture.Height];

            graphicsDevice.GetBackBufferData(resolveTexture.BackBufferData);
            resolveTexture.SetData(resolveTexture.BackBufferData);
        }
    }
}

namespace Microsoft.Xna.Framework
{
    using Microsoft.Xna.Framework.Graphics;

    public static class Xna31GraphicsDeviceManagerExtensions
    {
        extension(GraphicsDeviceManager graphicsDeviceManager)
        {
            /// <summary>
            /// Every MonoGame desktop graphics profile runs pixel shader 2.0, so there is nothing to
            /// raise.
            /// </summary>
            public ShaderProfile MinimumPixelShaderProfile
            {
                set { }
            }
        }
    }
}
