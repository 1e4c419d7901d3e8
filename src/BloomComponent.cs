using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GP
{
    /// <summary>
    /// Bloom post-processing, shared as a game service. DrawBright takes what has been drawn to the
    /// back buffer so far, extracts its bright parts into a half-size target, blurs them
    /// horizontally and vertically, and draws them combined with the scene back to the back buffer.
    /// </summary>
    public class BloomComponent : DrawableGameComponent
    {
        /// <summary>
        /// Taps of the blur; GaussianBlur's SampleWeights and SampleOffsets have this length.
        /// </summary>
        private const int _sampleCount = 15;

        private SpriteBatch _spriteBatch;
        private Effect _bloomExtractEffect;
        private Effect _gaussianBlurEffect;
        private Effect _bloomCombineEffect;
        private ResolveTexture2D _sceneTexture;
        private RenderTarget2D _renderTarget1;
        private RenderTarget2D _renderTarget2;
        /// <summary>
        /// The "Bomb flash 01" preset.
        /// </summary>
        private BloomSettings _settings = BloomSettings.PresetSettings[0];

        public BloomComponent(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(BloomComponent), this);
        }

        protected override void LoadContent()
        {
            _spriteBatch = new SpriteBatch(GraphicsDevice);

            _bloomExtractEffect = Game.Content.Load<Effect>("Shaders/BloomExtract");
            _gaussianBlurEffect = Game.Content.Load<Effect>("Shaders/GaussianBlur");
            _bloomCombineEffect = Game.Content.Load<Effect>("Shaders/BloomCombine");

            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            _sceneTexture = new ResolveTexture2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, pp.BackBufferFormat);
            _renderTarget1 = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth / 2, pp.BackBufferHeight / 2);
            _renderTarget2 = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth / 2, pp.BackBufferHeight / 2);
        }

        /// <summary>
        /// Blooms the back buffer. Brightness scales both the scene and the bloom, so above 1 the
        /// picture flashes brighter.
        /// </summary>
        public void DrawBright(GameTime gameTime, float brightness)
        {
            GraphicsDevice.ResolveBackBuffer(_sceneTexture);

            _bloomExtractEffect.Parameters["BloomThreshold"].SetValue(_settings.BloomThreshold);
            DrawFullscreenQuad(_sceneTexture, _renderTarget1, _bloomExtractEffect);

            SetBlurParameters(1f / _renderTarget1.Width, 0);
            DrawFullscreenQuad(_renderTarget1, _renderTarget2, _gaussianBlurEffect);
            SetBlurParameters(0, 1f / _renderTarget1.Height);
            DrawFullscreenQuad(_renderTarget2, _renderTarget1, _gaussianBlurEffect);

            EffectParameterCollection parameters = _bloomCombineEffect.Parameters;
            parameters["BloomIntensity"].SetValue(_settings.BloomIntensity * brightness);
            parameters["BaseIntensity"].SetValue(_settings.BaseIntensity * brightness);
            parameters["BloomSaturation"].SetValue(_settings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(_settings.BaseSaturation);
            parameters["BaseTexture"].SetValue(_sceneTexture);
            DrawFullscreenQuad(_renderTarget1, null, _bloomCombineEffect);
        }

        /// <summary>
        /// Draws the texture through the effect over the whole of the target (null: back buffer).
        /// </summary>
        private void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget, Effect effect)
        {
            GraphicsDevice.SetRenderTarget(0, renderTarget);
            Viewport viewport = GraphicsDevice.Viewport;
            effect.Begin();
            _spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);

            EffectPass pass = effect.CurrentTechnique.Passes[0];
            pass.Begin();
            _spriteBatch.Draw(texture, new Rectangle(0, 0, viewport.Width, viewport.Height), Color.White);
            pass.End();

            _spriteBatch.End();
            effect.End();
        }

        /// <summary>
        /// Gaussian weights (spread BlurAmount, summing to 1) for the centre tap and pairs of taps
        /// one, two, ... texels (dx, dy) away on either side.
        /// </summary>
        private void SetBlurParameters(float dx, float dy)
        {
            float[] weights = new float[_sampleCount];
            Vector2[] offsets = new Vector2[_sampleCount];
            float total = 0;
            for (int i = 0; i < _sampleCount; i++)
            {
                // Taps at 0, +1, -1, +2, -2 and so on.
                int step = (i + 1) / 2 * (i % 2 == 0 ? -1 : 1);
                weights[i] = (float)Math.Exp(-step * step / (2 * _settings.BlurAmount * _settings.BlurAmount));
                offsets[i] = new Vector2(dx, dy) * step;
                total += weights[i];
            }
            for (int i = 0; i < _sampleCount; i++)
                weights[i] /= total;

            _gaussianBlurEffect.Parameters["SampleWeights"].SetValue(weights);
            _gaussianBlurEffect.Parameters["SampleOffsets"].SetValue(offsets);
        }
    }
}
