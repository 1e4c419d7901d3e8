/*
 * Draws an on-screen readout of frame rate, average milliseconds per frame, managed memory and a
 * fixed version string, with an optional translucent safe-area overlay. Draw counts frames on
 * every call and Update turns that count into once-per-second figures, so the numbers shown lag by
 * up to a second. The component registers itself as a game service, and its own ContentManager
 * holds the font and overlay texture until UnloadContent.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using GP;

namespace GP
{
    /// <summary>
    /// A simple diagnostics tool.
    /// </summary>
    public class Monitoring : DrawableGameComponent
    {
        #region Public properties

        public bool DisplaySafeAreaAlso
        {
            get { return _displaySafeAreaAlso; }
            set { _displaySafeAreaAlso = value; }
        }

        #endregion

        #region Private fields

        private bool _displaySafeAreaAlso;

        private ContentManager _content;
        private SpriteBatch _spriteBatch;
        private SpriteFont _spriteFont;
        private Texture2D safeAreaOverlayTexture;

        private int frameRate = 0;
        private int frameCounter = 0;
        private TimeSpan elapsedTime = TimeSpan.Zero;

        int averageMilliSecondsPerFrame;
        int memUsed;

        #endregion

        #region Constructors and overriden methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public Monitoring(Game game)
            : base(game)
        {
            // Create a ContentManager for this component.
            _content = new ContentManager(game.Services);
            // Registered under its own type so other code can fetch it from the game services;
            // adding a second instance to the same container throws.
            game.Services.AddService(typeof(Monitoring), this);
        }

        protected override void LoadContent()
        {
            _spriteBatch = new SpriteBatch(GraphicsDevice);
            _spriteFont = _content.Load<SpriteFont>(@"Content/Fonts/monitorFont");
            safeAreaOverlayTexture = _content.Load<Texture2D>(@"Content/Textures/System/safe_area");
        }

        protected override void UnloadContent()
        {
            _content.Unload();
            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // Update framerate.
            elapsedTime += gameTime.ElapsedGameTime;

            // Once more than a second has built up, the figures are recalculated; e.g. 1016 ms
            // over 61 drawn frames gives 16 ms per frame and 61 fps.
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {

                //every second, extract the current framerate, ms, memory
                if (frameCounter > 0)
                {
                    averageMilliSecondsPerFrame = (int)elapsedTime.TotalMilliseconds / frameCounter;
                }
                else
                {
                    // With no frame drawn in the window, the division would be by zero, so the
                    // average is reported as 0.
                    averageMilliSecondsPerFrame = 0;
                }
                
                
                // Subtracting one second instead of resetting to zero keeps the overshoot, so
                // successive windows do not drift.
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
                // Managed heap size in kilobytes, read without forcing a garbage collection.
                memUsed = (int)(System.GC.GetTotalMemory(false) / (1024.0f));
            }
        }
        
        public override void Draw(GameTime gameTime)
        {
            // Frames are counted per draw, not per update, so fps reflects rendered frames.
            frameCounter++;

            string framesPerSecond = string.Format("fps: {0}", frameRate);
            string memoryInformation = string.Format("mem: {0}", memUsed);
            string version = string.Format("ver: {0}", "2.0");
            string msPerFrame = string.Format("ms:  {0}", averageMilliSecondsPerFrame);
            
            _spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            //draw the monitor content
            if (_displaySafeAreaAlso == true)
            {
                // The overlay is stretched over the whole screen with alpha 100 out of 255.
                Rectangle rect = new Rectangle(0, 0, Game1.ScreenX, Game1.ScreenY);
                Color c = Color.White;
                c.A = 100;
                _spriteBatch.Draw(safeAreaOverlayTexture, rect, c);
            }

            // draw the texts.
            _spriteBatch.DrawString(_spriteFont, framesPerSecond, new Vector2(1140, 43), Color.Black);           
            _spriteBatch.DrawString(_spriteFont, memoryInformation, new Vector2(1140, 73), Color.Black);
            _spriteBatch.DrawString(_spriteFont, version, new Vector2(1140, 103), Color.Black);
            _spriteBatch.DrawString(_spriteFont, msPerFrame, new Vector2(1140, 133), Color.Black);            
            _spriteBatch.End();
        }

        #endregion
    }
}
