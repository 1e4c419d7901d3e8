/*
 * Keeps a list of short-lived warp bubbles placed at world positions and distorts a full-screen
 * texture around them with a two-technique shader. AddWarpBubble queues a bubble. Update ages each
 * bubble: its strength falls and its width eases toward a fixed diameter. Update drops a bubble
 * once its strength goes negative and maps each remaining center to 0-to-1 screen coordinates
 * through the camera matrix. Draw first builds a displacement map by ping-ponging two render
 * targets through the WarpBuffer technique, one pass per bubble, then draws TextureToWarp through
 * WarpRender sampling that map. LoadContent must run before Update or Draw, and both return early
 * while the effect is inactive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GP
{
    public class WarpPostProcess
    {
        /// <summary>
        /// Must be set before Draw produces output; while it is null, Draw returns without drawing
        /// anything.
        /// </summary>
        public Texture2D TextureToWarp
        {
            get { return _textureSourceToWarp; }
            set { _textureSourceToWarp = value; }
        }

        /// <summary>
        /// Set only in LoadContent, and true only when the displacement target got the Vector2
        /// format; Update and Draw return at once while it is false.
        /// </summary>
        bool _isActive;
        public bool IsActive
        {
            get { return _isActive; }
        }

        /// <summary>
        /// Scales elapsed time for aging and strength decay. With the 1.2 factor in Update,
        /// strength falls by 1.2 × 7 × 0.2 = 1.68 per second, so a bubble starting at 2 lasts about
        /// 1.19 seconds.
        /// </summary>
        float _animSpeed = 0.2f;
        /// <summary>
        /// Upper bound for WidthGrowth, which eases toward it by a tenth of the remaining gap on
        /// each Update call, not per second: 0.018 after one call, 0.0342 after two.
        /// </summary>
        float _diameter = 0.18f;
        /// <summary>
        /// Starting strength of every bubble and the upper clamp applied in Update.
        /// </summary>
        const float _maxstrength = 2f;

        SpriteBatch _spriteBatch;
        ContentManager _contentManager;
        Effect _warpEffect;
        RenderTarget2D _displacementBufferRenderTarget;
        /// <summary>
        /// Swapped with _displacementBufferRenderTarget for each bubble, so a pass reads one
        /// target while it renders into the other.
        /// </summary>
        RenderTarget2D _displacementBufferRenderTargetSpare;
        Texture2D _warpDisplacementTexture;
        LinkedList<WarpInstance> _warpBubbles;
        Texture2D _textureSourceToWarp;
        GraphicsDevice _graphicsDevice;
        Rectangle _fullScreenRectangle;

        Matrix _cameraMatrix;

        public WarpPostProcess(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            _graphicsDevice = graphicsDevice;
            // The Warp effect is loaded through this manager, and UnloadContent unloads it.
            _contentManager = new ContentManager(Game1.GameServices);
            _warpBubbles = new LinkedList<WarpInstance>();
        }
        public void AddWarpBubble( Vector2 warpPositionWorldCoords)
        {
            // Only world coordinates are known here; the screen coordinates stay zero until the
            // next Update, so a Draw before that passes (0, 0) as the bubble's center.
            WarpInstance newBubble = new WarpInstance(warpPositionWorldCoords);
            _warpBubbles.AddLast(newBubble);
        }
        public void LoadContent()
        {
            _warpEffect = _contentManager.Load<Effect>(@"Content\Shaders\Warp");
            _spriteBatch = new SpriteBatch(_graphicsDevice);

            _fullScreenRectangle = new Rectangle(0, 0,
                                                 Game1.ScreenX, Game1.ScreenY);

            // Both targets come from the same request, so they share size and format and one can
            // be drawn unscaled into the other when they swap.
            _displacementBufferRenderTarget = CreateRenderTarget(_graphicsDevice,
                1, SurfaceFormat.Vector2);
            _displacementBufferRenderTargetSpare = CreateRenderTarget(_graphicsDevice,
                1, SurfaceFormat.Vector2);

            // CreateRenderTarget falls back to the display mode format when Vector2 is
            // unsupported, and in that case the whole effect stays switched off.
            if (_displacementBufferRenderTarget.Format == SurfaceFormat.Vector2)
            {
                _isActive = true;
            }
            else
            {
                _isActive = false;
            }
        }

        /// <summary>
        /// Helper that tries to create a render target at the presention target suitable for 2x
        /// downscales with the given number of mipmap levels (0 = automatic chain to 1x1).
        /// Assumes float format is preferred, and drops to integer if not available.
        /// </summary>
        public static RenderTarget2D CreateRenderTarget(GraphicsDevice device,
                                                        int numberLevels, 
                                                        SurfaceFormat surface)
        {
            int multiSampleCount = device.PresentationParameters.MultiSampleCount;
            SurfaceFormat supportedFormat;
            DepthFormat supportedDepthFormat;
            int supportedMultiSampleCount;

            GraphicsAdapter.DefaultAdapter.QueryRenderTargetFormat(device.GraphicsProfile, surface,
                DepthFormat.None, multiSampleCount, out supportedFormat, out supportedDepthFormat, out supportedMultiSampleCount);
            if (supportedFormat != surface)
            {
                // The multisample count is only checked when the requested format is supported.
                surface = device.DisplayMode.Format;
            }
            else if (supportedMultiSampleCount != multiSampleCount)
            {
                // The format is supported, but not at the back buffer's multisample count, so the
                // target is created without multisampling.
                multiSampleCount = 0;
            }
            int width;
            int height;
            CheckTextureSize(device.PresentationParameters.BackBufferWidth, device.PresentationParameters.BackBufferHeight, out width, out height);
            // Mipmaps are requested for any level count other than 1; LoadContent passes 1. The
            // size is the back buffer size, limited by CheckTextureSize.
            return new RenderTarget2D(device, width, height, numberLevels != 1, surface, DepthFormat.None, multiSampleCount, RenderTargetUsage.DiscardContents);
        }
        public static bool CheckTextureSize(int width, int height, out int newwidth, out int newheight)
        {
            // MonoGame's profiles need neither power-of-two nor square render targets; only the
            // maximum size applies (4096 on HiDef, 2048 on Reach). Nothing is ever resized.
            int maxTextureSize = GraphicsAdapter.DefaultAdapter.IsProfileSupported(GraphicsProfile.HiDef) ? 4096 : 2048;
            // A 5000-pixel-wide back buffer on an adapter without HiDef gives 2048; sizes within
            // the limit pass through unchanged.
            newwidth = Math.Min(maxTextureSize, width);
            newheight = Math.Min(maxTextureSize, height);
            // CreateRenderTarget ignores this result and uses only the out values.
            return false;
        }
        public void UnloadContent()
        {
            // Effect, batch and both targets are released, so LoadContent must run again before
            // the next Draw.
            _contentManager.Unload();
            _spriteBatch.Dispose();
            _displacementBufferRenderTarget.Dispose();
            _displacementBufferRenderTargetSpare.Dispose();
        }
        public void Update(GameTime gameTime, Matrix cameraMatrix)
        {
            if (!_isActive)
            {
                return;
            }

            // Stored for this frame and applied to every bubble center below.
            _cameraMatrix = cameraMatrix;

            // Calculate the elapsed world time in seconds.
            float elapsedTimeWorld = (float)gameTime.ElapsedGameTime.TotalSeconds;

            //Hackfix for slower movement
            elapsedTimeWorld *= 1.2f;

            LinkedListNode<WarpInstance> node;
            LinkedListNode<WarpInstance> nextNode;
            WarpInstance warpBubble;
            for (node = _warpBubbles.First; node != null; node = nextNode)
            {
                // Taken before any removal, because once node is removed from the list its Next no
                // longer leads on through it.
                nextNode = node.Next;
                warpBubble = node.Value;

                warpBubble.TimeElapse += elapsedTimeWorld * _animSpeed;
                
                warpBubble.WidthGrowth += (_diameter - warpBubble.WidthGrowth) * 0.1f;
                warpBubble.WidthGrowth = MathHelper.Clamp(warpBubble.WidthGrowth, 0, _diameter);
                
                warpBubble.Strength -= elapsedTimeWorld * 7f * _animSpeed;
                // A bubble at exactly 0 survives this frame; only a negative strength removes it.
                if (warpBubble.Strength < 0f)
                {
                    node.List.Remove(node);
                    continue;
                }
                else
                {
                    warpBubble.Strength = MathHelper.Clamp(warpBubble.Strength, 0f, _maxstrength);
                }

                // The camera matrix maps world to screen pixels, and dividing by the screen size
                // gives shader coordinates: pixel (640, 360) on a 1280 by 720 screen becomes (0.5,
                // 0.5). Off-screen centers fall outside 0 to 1.
                warpBubble.CenterScreenCoordsPixels = Vector2.Transform(warpBubble.CenterWorldCoords, _cameraMatrix);
                float centerNormalizedX = warpBubble.CenterScreenCoordsPixels.X / Game1.ScreenX;
                float centerNormalizedY = warpBubble.CenterScreenCoordsPixels.Y / Game1.ScreenY;
                warpBubble.CenterScreenCoords0to1 = new Vector2(centerNormalizedX, centerNormalizedY);

                // WarpInstance is a struct, so warpBubble is a copy, and none of the changes above
                // reach the list without this write-back.
                node.Value = warpBubble;
            }
        }
        public void Draw(GameTime gameTime)
        {
            if (_textureSourceToWarp == null)
            {
                return;
            }

            if (!_isActive)
            {
                return;
            }

            // Runs before the clear because it switches render targets; it leaves target 0 unset,
            // so the clear and draw below go to the back buffer.
            CreateWarpDisplacementTexture();

            _graphicsDevice.Clear(Color.Black);
            _warpEffect.CurrentTechnique = _warpEffect.Techniques["WarpRender"];
            _warpEffect.Parameters["warpMap"].SetValue(_warpDisplacementTexture);

            EffectPass pass1 = _warpEffect.CurrentTechnique.Passes[0];
            
            _warpEffect.Begin();
            // Immediate sort mode sends the sprite to the device as soon as it is drawn, so the
            // effect pass begun around that draw shades it.
            _spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
            
            pass1.Begin();
            _spriteBatch.Draw(_textureSourceToWarp, _fullScreenRectangle, Color.White);
            pass1.End();
            
            _spriteBatch.End();
            _warpEffect.End();
        }
        /// <summary>
        /// Starts from a black map, meaning no displacement; with no bubbles, Draw samples that
        /// black map.
        /// </summary>
        private void CreateWarpDisplacementTexture()
        {
            _graphicsDevice.SetRenderTarget(0, _displacementBufferRenderTarget);
            _graphicsDevice.Clear(Color.Black);
            _graphicsDevice.SetRenderTarget(0, null);

            _warpDisplacementTexture = _displacementBufferRenderTarget.GetTexture();

            foreach (WarpInstance bubble in _warpBubbles)
            {
                // Each bubble pass reads the previous map and renders into the other target, so
                // the bubbles accumulate. The target is unset before GetTexture so the result can
                // be read.
                RenderTarget2D previous = _displacementBufferRenderTarget;
                _displacementBufferRenderTarget = _displacementBufferRenderTargetSpare;
                _displacementBufferRenderTargetSpare = previous;
                _graphicsDevice.SetRenderTarget(0, _displacementBufferRenderTarget);

                _spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
                _warpEffect.CurrentTechnique = _warpEffect.Techniques["WarpBuffer"];
                // Each bubble's growth, magnitude and normalized center drive one pass, which also
                // reads the map built so far.
                _warpEffect.Parameters["growth"].SetValue(bubble.WidthGrowth);
                _warpEffect.Parameters["mag"].SetValue(bubble.Strength);
                _warpEffect.Parameters["center"].SetValue(bubble.CenterScreenCoords0to1);
                _warpEffect.Parameters["warpMap"].SetValue(_warpDisplacementTexture);

                _warpEffect.Begin();
                _warpEffect.CurrentTechnique.Passes[0].Begin();

                // Drawn unscaled at the origin, the previous map covers the whole target, which
                // has the same size.
                _spriteBatch.Draw(_warpDisplacementTexture, Vector2.Zero, Color.White);

                _spriteBatch.End();

                _warpEffect.CurrentTechnique.Passes[0].End();
                _warpEffect.End();

                _graphicsDevice.SetRenderTarget(0, null);

                _warpDisplacementTexture = _displacementBufferRenderTarget.GetTexture();
            }

            _graphicsDevice.SetRenderTarget(0, null);
        }
        /// <summary>
        /// Holds one bubble's animation state by value, which is why Update writes each modified
        /// copy back into its node.
        /// </summary>
        private struct WarpInstance
        {
            public float TimeElapse;
            public float WidthGrowth;
            public float Strength;

            public Vector2 CenterScreenCoords0to1;
            public Vector2 CenterScreenCoordsPixels;
            public Vector2 CenterWorldCoords;

            public WarpInstance(Vector2 centerWorldCoords)
            {
                CenterScreenCoords0to1 = Vector2.Zero;
                CenterScreenCoordsPixels = Vector2.Zero;
                CenterWorldCoords = centerWorldCoords;

                TimeElapse = 0f;
                WidthGrowth = 0f;
                Strength = _maxstrength;
            }
        }

    }
}
