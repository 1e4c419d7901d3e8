using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using ProjectMercury;     //invoking GPU-based particle systems/effects
using ProjectMercury.Renderers; //invoking GPU-based particle systems/effects
using GP.Helpers;

namespace GP
{
    /// <summary>
    /// Draws particle effects.
    /// </summary>
    public class EffectsManager : DrawableGameComponent, IEffectsManager
    {
        #region Variables

        //mode
        bool _modeIsGameplay;


        //managers
        ScreenManager _screenManager;
        Camera _camera;

        //content management
        ContentManager _contentManager;

        //sprite batch management
        SpriteBatch _spriteBatch;

        //fonts
        SpriteFont _spriteFont;
        SpriteFont _spriteFontPopups;

        //non-Mercury particle effects
        Texture2D _explosionTexture01;
        Texture2D _explosionTexture02;
        Vector2 _explosionCentre01 = new Vector2(256, 256);

        //level complete line sliding
        Texture2D _highlightLineTexture;
        Vector2 _highlightLineOffset;     //pre-calculated

        //graphics
        GraphicsDeviceManager _graphicsDeviceManager;

        //MERCURY particle effects 

        // Renderers
        PointSpriteRenderer EmitterPointSpriteRenderer;
        SpriteBatchRenderer EmitterSpriteBatchRenderer;


        //the sets of particle effects
        ParticleEffect SmokePuffEffect;
        List<ParticleEffect> _particleEffects;
        Dictionary<ParticleEffectType, int> _particleEffectsIndex;//lookup table


        //lists
        List<ParticleData> _particleListForExplosions;
        List<TextData> _textList;        
        List<HighlightData> _highlightList;        

        const int _offset = 2;


        #endregion

        #region Init

        /// <summary>
        /// The mode picks both the service key this instance registers under and which half of
        /// ParticleEffectType gets loaded, so one gameplay and one menu instance can exist without
        /// clashing keys.
        /// </summary>
        public EffectsManager(Game game, bool modeIsGameplay) : base(game)
        {
            _modeIsGameplay = modeIsGameplay;

            if (modeIsGameplay)
            {
                // Registering the concrete type lets gameplay code fetch this exact manager;
                // adding a second gameplay instance to the same container throws because the key
                // is already taken.
                game.Services.AddService(typeof(EffectsManager), this); //provides a service to the game - so other objects can find particle effects manager
            }
            else
            {
                // Menu instances register only under the interface, so a lookup by EffectsManager
                // finds only a gameplay instance.
                game.Services.AddService(typeof(IEffectsManager), this); //provides a service to the game - so you can detect an EffectsManager does exist
            }
            

            //create a custom game service provider, to pass to the ContentManager -needed for Mercury particles to work
            _contentManager = new ContentManager(game.Services);
            
            //set the name of the folder that contains our content - needed for Mercury particles to work
            _contentManager.RootDirectory = "Content";


            //capacity - 64 fits all explosions at once
            _particleListForExplosions = new List<ParticleData>(128);

            //capacity - 32, like the other lists, so there is plenty of room ahead of time and no dynamic array resizing
            _textList = new List<TextData>(32);      

            // Only the initial capacity; AddHighlight lets this list grow to 32, so handles can
            // range from 0 to 31.
            _highlightList = new List<HighlightData>(4);
        }

        /// <summary>
        /// Initializes the component (finds the services and sets up the renderers).
        /// </summary>
        public override void Initialize()
        {
            // These services must be registered before Initialize runs; a missing one leaves a
            // null that fails later in LoadContent, Update or Draw.
            _screenManager = (ScreenManager)Game1.GameServices.GetService(typeof(ScreenManager));
            _camera = (Camera)Game1.GameServices.GetService(typeof(Camera));
            _graphicsDeviceManager = (GraphicsDeviceManager)Game1.GameServices.GetService(typeof(IGraphicsDeviceManager));

            //initialize the renderers
            EmitterPointSpriteRenderer = new PointSpriteRenderer()
            {
                GraphicsDeviceService =  _graphicsDeviceManager,
                ShaderContentPath = "PointSprite",
            };

            // Created but never used to draw; every Mercury effect goes through the point sprite
            // renderer.
            EmitterSpriteBatchRenderer = new SpriteBatchRenderer()
            {
                GraphicsDeviceService = _graphicsDeviceManager,
            };


            // Base Initialize calls LoadContent, so the renderers and _screenManager must be set
            // before this line.
            base.Initialize();
        }

        /// <summary>
        /// Load the content for the effects manager size. Add any nonMercury particle effects here.
        /// </summary>
        protected override void LoadContent()
        {

            _spriteBatch = new SpriteBatch(GraphicsDevice);

            //set up Mercury particle effects list and their lookup tables         
            _particleEffects = new List<ParticleEffect>();
            // Maps each loaded ParticleEffectType to its position in _particleEffects;
            // types not loaded in this mode have no entry, and CreateParticleEffect ignores them.
            _particleEffectsIndex = new Dictionary<ParticleEffectType, int>();

            if (_modeIsGameplay == true)
            {
                // The counter, not the enum value, is the list index, because skipped types leave
                // gaps in the enum numbering.
                int counter = 0;
                // The bound 33 must track the number of ParticleEffectType members; a new member
                // past 32 is never loaded, and a lower count would load a name that is not a
                // member.
                for (int i = 0; i < 33; i++) //0-32 - every ParticleEffectType
                {
                    string type = ((ParticleEffectType)i).ToString();
                    if (type.StartsWith("Menu") == false)
                    {
                        // The asset file name must match the enum member name exactly, since the
                        // path is built from ToString.
                        string path = @"Emitters\" + type;
                        ParticleEffect pe = _contentManager.Load<ParticleEffect>(path);
                        pe.Initialise();
                        _particleEffects.Add(pe);
                        _particleEffectsIndex.Add((ParticleEffectType)i, counter);
                        counter++;
                    }
                }
            }

            // Menu mode loads the complement: only types whose names start with "Menu".
            if (_modeIsGameplay == false)
            {
                int counter = 0;
                for (int i = 0; i < 33; i++) //0-32 - every ParticleEffectType
                {
                    string type = ((ParticleEffectType)i).ToString();
                    if (type.StartsWith("Menu"))
                    {
                        string path = @"Emitters\" + type;
                        ParticleEffect pe = _contentManager.Load<ParticleEffect>(path);
                        pe.Initialise();
                        _particleEffects.Add(pe);
                        _particleEffectsIndex.Add((ParticleEffectType)i, counter);
                        counter++;
                    }
                }
            }


            //initialize the renderers for Mercury particles
            EmitterPointSpriteRenderer.LoadContent(_contentManager);
            EmitterSpriteBatchRenderer.LoadContent(_contentManager);


            // Effects were already initialised after loading; running it again after LoadContent
            // re-applies setup once their textures are present.
            foreach (ParticleEffect p in _particleEffects)
            {
                p.LoadContent(_contentManager);
                p.Initialise();
            }


            //non-Mercury
            _explosionTexture01 = _contentManager.Load<Texture2D>(@"Textures//Effects//explosion01");
            _explosionTexture02 = _contentManager.Load<Texture2D>(@"Textures//Effects//explosion02");


            _spriteFont = _screenManager.SpriteFonts.MenuSpriteFont;
            _spriteFontPopups = _screenManager.SpriteFonts.MenuSpriteFont;

            //for highlight line
            _highlightLineTexture = _contentManager.Load<Texture2D>(@"Textures//Effects//highlight_line");
            // Half the texture size, used as the rotation origin for the left edge so the rotated
            // line turns about its centre.
            _highlightLineOffset = new Vector2(_highlightLineTexture.Width / 2, _highlightLineTexture.Height / 2);



            base.LoadContent();
        }


        /// <summary>
        /// Unloads the content for the effects manager size.
        /// </summary>
        protected override void UnloadContent()
        {
            // Unloads every asset from this private content manager, including textures the
            // particle effects hold, so nothing may be drawn afterwards until reloaded.
            _contentManager.Unload();
            
            base.UnloadContent();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Allows the component to update itself.
        /// </summary>
        /// <param name="gameTime">GameTime object, to ensure game has a common time resource.</param>
        public override void Update(GameTime gameTime)
        {
            //don't update effects if the game is paused
            if (_screenManager.IsGamePaused == true && _modeIsGameplay == true)
            {
                // Only gameplay mode pauses; menu effects keep animating while the game is paused.
                // Draw still runs, so paused effects stay on screen frozen.
                base.Update(gameTime);
                return;
            }

            //Time since last frame elapsed - in seconds
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;


            //update each Mercury effect
            foreach (ParticleEffect p in _particleEffects)
            {
                //Mercury's Update method must accept elapsedTime as a float in seconds
                p.Update(elapsedTime);
            }
            

            // Each list is updated only when non-empty; inactive slots stay in the list and are
            // skipped in their own loops.
            if (_textList.Count > 0)
            {
                UpdateTexts(elapsedTime);
            }


            if (_particleListForExplosions.Count > 0)
            {
                UpdateParticles(elapsedTime);
            }


            if (_highlightList.Count > 0)
            {
                UpdateHighlights(elapsedTime);
            }
            base.Update(gameTime);
        }




        /// <summary>
        /// Allows the component to draw itself.
        /// </summary>
        /// <param name="gameTime">GameTime object, to ensure game has a common time resource.</param>
        public override void Draw(GameTime gameTime)
        {

            //draw Mercury particle effects
            //set up matrix in relation to camera
            Matrix cameraMatrix = _camera.CameraMatrix;

            // Gameplay effects are drawn in world space through the camera, except the effect
            // named "SparksNoCamera" and all menu effects, which are drawn in screen space.
            foreach (ParticleEffect p in _particleEffects)
            {
                if (_modeIsGameplay == false || p.Name == "SparksNoCamera")
                {
                    EmitterPointSpriteRenderer.RenderEffect(p);                   
                }
                else
                {
                    EmitterPointSpriteRenderer.RenderEffect(p, ref cameraMatrix);               
                }
            }





            #region particles, including non-Mercury ones

            // Drawn through the camera so explosions line up with world positions.
            _spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None, _camera.CameraMatrix);

            DrawNonMercuryParticles();


            _spriteBatch.End();
            #endregion

            #region highlights and texts using camera           


            // Additive blending brightens whatever lies beneath; texts and highlights here move
            // with the camera.
            _spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.BackToFront, SaveStateMode.None, _camera.CameraMatrix);

            DrawTexts(true);
            DrawHighlights();
          
            
            _spriteBatch.End();
            #endregion

            #region texts not using camera            

            // No matrix, so these texts stay fixed to the screen, like a HUD.
            _spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.BackToFront, SaveStateMode.None);

            DrawTexts(false);           

            _spriteBatch.End();
            #endregion

            
            
            base.Draw(gameTime);
        }


        #endregion



        #region Public Methods

        /// <summary>
        /// Deletes all active effects. Useful for transitions to new stages or states.
        /// </summary>
        public void DeleteAllEffects()
        {
            //kill any persistent Mercury effects
            foreach (ParticleEffect p in _particleEffects)
            {
                // Stops the live Mercury particles too, not only the manager's own lists.
                p.Terminate();
            }


            _particleListForExplosions.Clear();

            _textList.Clear();

            // Clearing invalidates every handle returned by CreateEffect_Highlight; a stale handle
            // either falls out of range and is ignored or marks a later highlight that reuses that
            // index.
            _highlightList.Clear();
        }

        /// <summary>
        /// Deletes a particular highlight effect (e.g. rectangle highlight).
        /// </summary>
        /// <param name="highlightHandle">A highlight handle determined by CreateEffect_Highlight</param>
        public void DeleteEffect_Highlight(int highlightHandle)
        {
            // Out-of-range handles, including the -1 returned when the list is full, are ignored.
            if (highlightHandle < _highlightList.Count && highlightHandle >= 0)
            {
                HighlightData highlightData = _highlightList[highlightHandle];
                // Deletion is deferred: UpdateHighlights deactivates the entry only once its pulse
                // passes 0.9, so it fades out instead of vanishing.
                highlightData.deletionIsRequested = true;
                // HighlightData is a struct, so the changed copy has to be written back into the
                // list.
                _highlightList[highlightHandle] = highlightData;
            }
        }

        /// <summary>
        /// Creates a rectangular highlight effect (rectangle glows, and desc label text also shown).
        /// </summary>
        /// <param name="rect">The rectangle to highlight.</param>
        /// <param name="desc">The description of the location.</param>
        /// <param name="descLoc">Where to draw the description.</param>
        /// <returns>A highlight handle used to delete the rectangular highlight effect from _highlightList.</returns>
        public int CreateEffect_Highlight(Rectangle rect, string desc, Vector2 descLoc)
        {
            // A 200 second life makes this effectively permanent until DeleteEffect_Highlight is
            // called. A pulse rate of 3.5 rad/s gives a period of 2π/3.5, about 1.8 s.
            return AddHighlight(rect, 3.5f, 200, 0.3f, Color.Red, desc, descLoc);
        }

        /// <summary>
        /// Creates popups which includes text that floats upwards, and text that glows.
        /// </summary>
        /// <param name="origin">The location to create the popup.</param>
        /// <param name="text">The text to display.</param>
        /// <param name="color">The colour of the text.</param>
        public void CreateEffect_Generic(Vector2 origin, string text, Color color)
        {
            // Negative Y rises upward on screen.
            Vector2 offSet = -1 * Vector2.UnitY;


            // Centring uses the unscaled size, while AddText draws at scale 1 growing to 1.3, so
            // the text grows rightward and downward from the point instead of staying centred.
            Vector2 textSize = _spriteFont.MeasureString(text);

            //bring texts to the middle
            origin.X -= textSize.X / 2;
            origin.Y -= textSize.Y / 2;


            AddText(origin, offSet, 1, text, 1.50f, 1, 0.3f, color, false, true);
        }

      
        /// <summary>
        /// Creates popups which includes text that floats upwards, and text that glows.
        /// </summary>
        /// <param name="origin">The location to create the popup.</param>
        /// <param name="text">The string to display.</param>
        /// <param name="color">The colour of the text.</param>
        public void CreateEffectGeneric_Large(Vector2 origin, string text, Color color)
        {
            Vector2 offSet = -1 * Vector2.UnitY;


            Vector2 textSize = _spriteFont.MeasureString(text);

            //bring texts to the middle
            origin.X -= textSize.X / 2;
            origin.Y -= textSize.Y / 2;


            // Speed 12 along -Y moves the text about 48 units in its 4 second life.
            AddText(origin, offSet, 12, text, 4, 1.30f, 0.4f, color, false, true);
        }


        /// <summary>
        /// Creates popups which includes text that stays where it is.
        /// </summary>
        /// <param name="origin">The location to create the popup.</param>
        /// <param name="text">The string to display.</param>
        /// <param name="color">The colour of the text.</param>
        public void CreateEffectGeneric_Stationary(Vector2 origin, string text, Color color)
        {
            Vector2 offSet = Vector2.Zero; //stationary

            // Speed 1 is multiplied by a zero direction, so the text stays still; it is not
            // centred and does not grow.
            AddText(origin, offSet, 1, text, 0.9f, 1, 0, color, false, false);

        }


        /// <summary>
        /// Creates popups which includes text that stays where it is, at a given scale.
        /// </summary>
        /// <param name="origin">The location to create the popup.</param>
        /// <param name="text">The string to display.</param>
        /// <param name="color">The colour of the text.</param>
        /// <param name="scale">The scale of the text.</param>
        public void CreateEffectGeneric_Stationary(Vector2 origin, string text, Color color, float scale)
        {
            Vector2 offSet = Vector2.Zero; //stationary

            AddText(origin, offSet, 1, text, 0.9f, scale, 0, color, false, false);

        }

        /// <summary>
        /// Creates popups which includes text that glows in place.
        /// </summary>
        /// <param name="origin">The location to create the popup.</param>
        /// <param name="numberToDisplay">The number to display (e.g. block id, 50 points, $1,000).</param>
        public void CreateEffect_FloatingText(Vector2 origin, int numberToDisplay)
        {
            // Speed 0 skips movement; this text goes to the camera batch, so origin is in world
            // coordinates.
            AddText(origin, Vector2.Zero, 0, numberToDisplay.ToString(), 0.8f, 1, 0.4f, Color.Wheat, false, true);
        }

        /// <summary>
        /// Creates popups which includes text that floats upwards, and text that glows.
        /// </summary>
        /// <param name="origin">The location to create the popup.</param>
        /// <param name="numberToDisplay">The number to display (e.g. block id, 50 points, $1,000).</param>
        public void CreateEffect_Score(Vector2 origin, int numberToDisplay)
        {
            // At speed 50 over 0.8 s the score drifts about 40 units up and 4 units left.
            Vector2 offSet = new Vector2(-0.1f, -1);

            AddText(origin, offSet, 50, numberToDisplay.ToString(), 0.8f, 0.4f, 0.4f, Color.LightBlue, false, true);
        }

        /// <summary>
        /// Creates popups which includes text that floats upwards, and text that glows.
        /// </summary>
        /// <param name="origin">The location to create the popup.</param>
        /// <param name="stringToDisplay">The string to display.</param>
        public void CreateEffect_Combo(Vector2 origin, string stringToDisplay)
        {
            Vector2 offSet = new Vector2(0, -1);

            AddText(origin, offSet, 50, stringToDisplay, 0.8f, 0.4f, 0.4f, Color.Wheat, false, true);
        }

        /// <summary>
        /// Creates a basic explosion effect at the point of collision between a bomb and something else.
        /// </summary>
        public void CreateEffect_Explosion(Vector2 origin)
        {
            // At most 10 particles per explosion, each given at most 100 units of travel and a 2
            // second life.
            AddExplosion(origin, 10, 100, 2, Color.White);
        }

        /// <summary>
        /// Creates a particle effect.
        /// </summary>
        /// <param name="particleEffectType">The enum type to detemine the instance of the effect.</param>
        /// <param name="origin">The origin of the particle effect.</param>
        public void CreateParticleEffect(ParticleEffectType particleEffectType, Vector2 origin)
        {
            // Types not loaded in this mode are silently ignored.
            if (_particleEffectsIndex.ContainsKey(particleEffectType))
            {
                //find the index in the effects list
                int index = _particleEffectsIndex[particleEffectType];
                //trigger the effect at the origin
                _particleEffects[index].Trigger(origin);
            }
        }

        #endregion


        #region Draw methods

        /// <summary>
        /// Draw non-Mercury particle effects.
        /// </summary>
        private void DrawNonMercuryParticles()
        {
            for (int i = 0; i < _particleListForExplosions.Count; i++)
            {
                if (_particleListForExplosions[i].isActive == true)
                {                    
                    // The list index i is passed as rotation in radians, so each slot gets a
                    // fixed, different spin that never changes over time. The texture is always
                    // pivoted at 256,256, regardless of its real size.
                    _spriteBatch.Draw(_explosionTexture01, _particleListForExplosions[i].currentPosition, null,
                                _particleListForExplosions[i].modColor, i, _explosionCentre01, _particleListForExplosions[i].scaling, SpriteEffects.None, 0);
                }
            }
        }

        /// <summary>
        /// Draw the text list.
        /// </summary>
        /// <param name="isUsingCamera">Indicates if text should be drawn with or without the camera offset.</param>
        private void DrawTexts(bool isUsingCamera)
        {
            for (int i = 0; i < _textList.Count; i++)
            {
              
                // Each text is drawn in exactly one of the two passes, picked by its camera flag.
                if (_textList[i].isActive == true && _textList[i].isUsingCamera == isUsingCamera)
                {
                    //shadow
                    Vector2 shadowPosition = _textList[i].currentPosition;
                    // The shadow is drawn one unit down and right; with BackToFront and equal
                    // depth the order between the two strings is not guaranteed.
                    shadowPosition.X += 1;
                    shadowPosition.Y += 1;
                    _spriteBatch.DrawString(_spriteFont, _textList[i].text, shadowPosition,
                        _textList[i].shadowColor,
                        0, Vector2.Zero, _textList[i].currentScale, SpriteEffects.None, 0);


                    _spriteBatch.DrawString(_spriteFont, _textList[i].text, _textList[i].currentPosition,
                        _textList[i].color,
                        0, Vector2.Zero, _textList[i].currentScale, SpriteEffects.None, 0);


                }


            }
        }

        private void DrawHighlights()
        {
            for (int i = 0; i < _highlightList.Count; i++)
            {
                if (_highlightList[i].isActive == true)
                {
                    // Shadows sit 3 units down and right of the lines.
                    Vector2 offSetShadows = new Vector2(3, 3);

                    //rectangle if viewed from top:
                    //   Origin           top scale
                    //    N>---------------->E
                    //    ^                 |
                    //    |100% X           |
                    //    |                 |
                    //    |                 |
                    //    |left scale       |right scale
                    //    W<---------------->S
                    //          bottom scale

                    //shadows
                    _spriteBatch.Draw(_highlightLineTexture, _highlightList[i].lineTopOrigin + offSetShadows, null,
                             _highlightList[i].shadowColor, 0, Vector2.Zero,
                            _highlightList[i].lineTopScale,
                            SpriteEffects.None, 0);

                    // The top and bottom lines are stretched to the rect width with scale X; the
                    // texture is presumably one unit wide for the width to match.
                    _spriteBatch.Draw(_highlightLineTexture, _highlightList[i].lineBottomOrigin + offSetShadows, null,
                            _highlightList[i].shadowColor, 0, Vector2.Zero,
                            _highlightList[i].lineBottomScale,
                            SpriteEffects.None, 0);

                    // The left edge rotates about the texture centre while the right rotates about
                    // its corner, so the two vertical lines sit at different offsets from their
                    // origins.
                    _spriteBatch.Draw(_highlightLineTexture, _highlightList[i].lineLeftOrigin + offSetShadows, null,
                             _highlightList[i].shadowColor, (float)Math.PI / 2, _highlightLineOffset,
                            _highlightList[i].lineLeftScale,
                            SpriteEffects.None, 0);

                    _spriteBatch.Draw(_highlightLineTexture, _highlightList[i].lineRightOrigin + offSetShadows, null,
                              _highlightList[i].shadowColor, (float)Math.PI / 2, Vector2.Zero,
                            _highlightList[i].lineRightScale,
                            SpriteEffects.None, 0);

                    //separate step between shadows and real: for easy logic
                    //actual sprites
                    _spriteBatch.Draw(_highlightLineTexture, _highlightList[i].lineTopOrigin, null,
                            _highlightList[i].color, 0, Vector2.Zero,
                            _highlightList[i].lineTopScale,
                            SpriteEffects.None, 0);

                    _spriteBatch.Draw(_highlightLineTexture, _highlightList[i].lineBottomOrigin, null,
                             _highlightList[i].color, 0, Vector2.Zero,
                            _highlightList[i].lineBottomScale,
                            SpriteEffects.None, 0);

                    _spriteBatch.Draw(_highlightLineTexture, _highlightList[i].lineLeftOrigin, null,
                             _highlightList[i].color, (float)Math.PI / 2, _highlightLineOffset,
                            _highlightList[i].lineLeftScale,
                            SpriteEffects.None, 0);

                    _spriteBatch.Draw(_highlightLineTexture, _highlightList[i].lineRightOrigin, null,
                           _highlightList[i].color, (float)Math.PI / 2, Vector2.Zero,
                            _highlightList[i].lineRightScale,
                            SpriteEffects.None, 0);

                    //large words that flash to draw attention to the highlighted rectangle
                    Vector2 descShadowOffSet = _highlightList[i].descLoc;
                    // The description shadow uses a 2 unit offset rather than the 3 used for the
                    // lines.
                    descShadowOffSet.X += 2;
                    descShadowOffSet.Y += 2;
                    _spriteBatch.DrawString(_spriteFontPopups, _highlightList[i].desc,
                           descShadowOffSet, 
                           _highlightList[i].shadowColor,
                           0, Vector2.Zero, 1.2f, SpriteEffects.None, 0);

                    _spriteBatch.DrawString(_spriteFontPopups, _highlightList[i].desc,
                           _highlightList[i].descLoc, 
                           _highlightList[i].color,
                           0, Vector2.Zero, 1.2f, SpriteEffects.None, 0);
                }
            }
        }

        #endregion

        #region Add Effects Code

        /// <summary>
        /// Creates a set of particles intended to make an explosion look.
        /// </summary>
        /// <param name="explosionPos">The central point of the explosion.</param>
        /// <param name="numberOfParticles">The number of particles.</param>        
        private void AddExplosion(Vector2 explosionPos, int numberOfParticles, float size,
            float maxAge, Color col)
        {
            // Particles beyond the 64-slot cap are silently dropped.
            for (int i = 0; i < numberOfParticles; i++)
            {
                AddExplosionParticle(explosionPos, size, maxAge, col);
            }
        }

        /// <summary>
        /// Creates a particle for an explosion.
        /// </summary>
        /// <param name="explosionPos">The central point of the explosion.</param>
        private void AddExplosionParticle(Vector2 explosionPos, float explosionSize, float maxAge, Color col)
        {
            ParticleData p;
            p.isActive = true;
            p.orginalPosition = explosionPos;
            p.currentPosition = p.orginalPosition;
            p.currentAge = 0;
            p.maxAge = maxAge;
            p.scaling = 1;
            p.modColor = col;


            //pick a random direction
            float distance = RandomHelper.NextFloat() * explosionSize;
            Vector2 direction = new Vector2(distance, 0);
            // Whole degrees only: 360 possible directions.
            float angle = MathHelper.ToRadians(RandomHelper.NextInt(360));
            direction = Vector2.Transform(direction, Matrix.CreateRotationZ(angle));
            p.direction = direction * 1.1f; //just a tiny bit of acceleration
            // Acceleration points opposite the direction at 5%, slowing the particle a little over
            // its life.
            p.accelaration = -1 * p.direction * 0.05f;


            //see whether it writes over an existing inactive particle
            bool isInactive = false;
            // Reuses the first free slot before growing the list, so the list never shrinks and
            // its size stays bounded.
            for (int i = 0; i < _particleListForExplosions.Count; i++)
            {
                if (_particleListForExplosions[i].isActive == false)
                {
                    isInactive = true;
                    _particleListForExplosions[i] = p;
                    break;
                }
            }

            //if capacity has not been reached, insert the _particleStruct
            if (isInactive == false)
            {
                // Hard cap of 64; the constructor reserves 128, so the list never reallocates.
                if (_particleListForExplosions.Count < 64)
                {
                    _particleListForExplosions.Add(p);
                }
            }
        }

        /// <summary>
        /// Create additional text that floats above a block, good for level complete, etc.
        /// </summary>
        /// <param name="startPos">The origin of the text.</param>
        /// <param name="direction">The direction the text should float.</param>
        /// <param name="text">The string of text.</param>
        /// <param name="maxAge">The max time, in seconds, to show the text before it fades away.</param>
        /// <param name="maxExtraScale">The max extra scale to enlarge the text.</param>
        /// <param name="col">The colour of the text.</param>
        private void AddText(Vector2 startPos, Vector2 direction, float speed, string text, float maxAge, float startScale, float maxExtraScale, Color col,
            bool isWorthMoney, bool isUsingCamera)
        {
            // TextData is a class, so each call allocates a new object; a reused slot gets a new
            // reference rather than being overwritten in place.
            TextData t = new TextData();
            t.isActive = true;

            t.isUsingCamera = isUsingCamera;

            t.orginalPosition = startPos;
            t.currentPosition = t.orginalPosition;
            t.direction = direction;
            t.speed = speed;
            t.text = text;
            t.currentAge = 0;
            t.maxAge = maxAge;
            t.startScale = startScale;
            t.currentScale = startScale;
            t.maxExtraScale = maxExtraScale;
            t.color = col;
            t.shadowColor = Color.Black;

            //see whether it writes over an existing inactive particle
            bool isInactive = false;
            for (int i = 0; i < _textList.Count; i++)
            {
                if (_textList[i].isActive == false)
                {
                    isInactive = true;
                    _textList[i] = t;
                    break;
                }
            }

            //if capacity has not been reached, insert the _particleStruct
            if (isInactive == false)
            {
                // Texts beyond 32 are silently dropped.
                if (_textList.Count < 32)
                {
                    _textList.Add(t);
                }
            }
        }

        /// <summary>
        /// Add an existing TextData to the list of texts.
        /// </summary>
        /// <param name="textData"></param>
        private void AddText(ref TextData textData)
        {
            //see whether it writes over an existing inactive particle
            bool isInactive = false;
            for (int i = 0; i < _textList.Count; i++)
            {
                // TextData is a class, so this compares references: only the same object matches,
                // not an equal copy.
                if (_textList[i] == textData)
                {
                    isInactive = true;
                    //replace the existing TextData with the same one (basically noop)
                    _textList[i] = textData;
                    break;
                }
            }

            //if capacity has not been reached, insert the _particleStruct
            if (isInactive == false)
            {
                if (_textList.Count < 32)
                {
                    _textList.Add(textData);
                }
            }
        }

        /// <summary>
        /// Creates a highlight for a block that flashes. Usually used at level complete, to show which blocks/items
        /// the player succeeded or failed at.
        /// </summary>
        /// <param name="rect">The rectangle to highlight.</param>
        /// <param name="freq">Frequency of the pulse, higher is faster.</param>
        /// <param name="maxAge">How long the effect should last for.</param>
        /// <param name="maxExtraScale">The amount of extra scale, like maxExtraScale.</param>
        /// <param name="color">The colour of the effect.</param>
        /// <param name="desc">The description of the location (e.g. pickup, your score)</param>
        private int AddHighlight(Rectangle rect, float freq, float maxAge, float maxExtraScale, Color color, string desc, Vector2 descLoc)
        {
            // The handle is the list index; it stays valid only while that slot is not reused by a
            // later highlight.
            int spotOnList = 0;
            HighlightData h = new HighlightData();
            h.isActive = true;
            h.deletionIsRequested = false;
            h.currentAge = 0;
            h.maxAge = maxAge;
            h.pulseFreq = freq;
            h.currentScale = 1;
            h.maxExtraScale = maxExtraScale;
            h.color = color;
            h.shadowColor = new Color(20, 20, 20, 255);

            h.lineTopOrigin = new Vector2(rect.Left, rect.Top);  
            h.lineTopScale = new Vector2(rect.Width, 1); 

            // The bottom edge is raised 6 units above rect.Bottom.
            h.lineBottomOrigin = new Vector2(rect.Left, rect.Bottom - 6);//compensate for smoke in gerbil anims so bottom doesn't look weird
            h.lineBottomScale = new Vector2(rect.Width, 1); 

            // The vertical lines are nudged 2 units right and down from the corners.
            h.lineLeftOrigin = new Vector2(rect.Left + 2, rect.Top + 2);
            h.lineLeftScale = new Vector2(rect.Height, 1); 

            h.lineRightOrigin = new Vector2(rect.Right + 2, rect.Top + 2);
            h.lineRightScale = new Vector2(rect.Height, 1); 

            h.desc = desc;
            h.descLoc = descLoc;

            //see whether it writes over an existing inactive rectangle
            bool isInactive = false;
            for (int i = 0; i < _highlightList.Count; i++)
            {
                if (_highlightList[i].isActive == false)
                {
                    isInactive = true;
                    _highlightList[i] = h;
                    spotOnList = i;
                    break;
                }
            }

            //if capacity has not been reached, insert the _particleStruct
            if (isInactive == false)
            {
                // Cap is 32 here, though the list starts with room for 4.
                if (_highlightList.Count < 32)
                {
                    _highlightList.Add(h);
                    spotOnList = _highlightList.Count - 1; //add to end of list
                }
                else
                {
                    // -1 signals a full list; DeleteEffect_Highlight ignores it.
                    spotOnList = -1; //invalid - it full
                }
            }

            return spotOnList;
        }


        #endregion

        #region Update methods

        /// <summary>
        /// Update all texts (e.g. floating text, score text).
        /// </summary>
        private void UpdateTexts(float elapsedTime)
        {
            for (int i = 0; i < _textList.Count; i++)
            {
                TextData textData = _textList[i];

                if (textData.isActive == true)
                {
                    //update age
                    textData.currentAge += elapsedTime;
                    // Strictly greater, so a text lives one frame past maxAge when it hits
                    // exactly.
                    if (textData.currentAge > textData.maxAge)
                    {
                        textData.isActive = false;
                    }
                    else
                    {
                        //modify position if needed
                        float lifeFraction = textData.currentAge / textData.maxAge;

                        //move position
                        if (textData.speed != 0)
                        {
                            // Movement is frame-rate independent: speed units per second along
                            // direction.
                            Vector2 traveled = textData.speed * textData.direction;
                            textData.currentPosition += traveled * elapsedTime;
                        }

                        //enlarge scale as the effect progresses
                        textData.currentScale = textData.startScale + textData.maxExtraScale * lifeFraction;

                        //modify alpha so it fades over time (also relative to the effect's life)
                        //fade out faster at first, than slightly slower near the end (exponential, the lifeFraction)
                        textData.color.A = (byte)(255 - 255 * (float)(Math.Pow(lifeFraction, 2)));      //fades over time for text+sprites
                        textData.shadowColor.A = (byte)(255 - 255 * (float)(Math.Pow(lifeFraction, 2))); //fades over time for text+sprites
                    }
                    _textList[i] = textData;
                }
            }
        }

        /// <summary>
        /// Update all rectangle highlights (flashing rectangle border around blocks).
        /// </summary>
        private void UpdateHighlights(float elapsedTime)
        {
            for (int i = 0; i < _highlightList.Count; i++)
            {
                HighlightData highlightData = _highlightList[i];

                if (highlightData.isActive == true)
                {
                    //update age
                    highlightData.currentAge += elapsedTime;
                    // Expiry waits until the pulse is near its peak (above 0.9), where alpha is
                    // lowest, so the highlight disappears when it is faintest rather than
                    // mid-flash.
                    if (highlightData.currentAge > highlightData.maxAge && highlightData.pulse > 0.9f)
                    {
                        highlightData.isActive = false;
                    }
                    else
                    {
                        // Requested deletion obeys the same low-alpha gate, so it can lag by up to
                        // one pulse period.
                        if (highlightData.deletionIsRequested && highlightData.pulse > 0.9f)
                        {
                            highlightData.isActive = false;
                        }
                        else
                        {
                            // The pulse is 0 to 1 from the cosine: 1 at age 0, so on the first
                            // frame a new highlight passes the 0.9 test if deletion is already
                            // requested.
                            highlightData.pulse = (float)((Math.Cos(highlightData.currentAge * highlightData.pulseFreq) + 1) / 2);
                            highlightData.currentScale = 1 + highlightData.maxExtraScale * highlightData.pulse;

                            //modulate alpha and shadow alpha
                            highlightData.color.A = (byte)MathHelper.Lerp(255, 10, highlightData.pulse);
                            highlightData.shadowColor.A = (byte)MathHelper.Lerp(255, 10, highlightData.pulse);
                        }
                    }
                    _highlightList[i] = highlightData;
                }
            }
        }

        /// <summary>
        /// Update all particles.
        /// </summary>
        private void UpdateParticles(float elapsedTime)
        {
            // Walks backwards, but nothing is removed, so the order has no effect.
            for (int i = _particleListForExplosions.Count - 1; i >= 0; i--)
            {
                ParticleData particleData = _particleListForExplosions[i];

                if (particleData.isActive == true)
                {
                    //update age
                    particleData.currentAge += elapsedTime;
                    if (particleData.currentAge > particleData.maxAge)
                    {
                        particleData.isActive = false;
                    }
                    else
                    {
                        //modify position
                        float ratioComplete = particleData.currentAge / particleData.maxAge;
                        // Position is p0 + d·t + ½·a·t² with t the life fraction 0..1, so the
                        // total travel is d·(1 - 0.025), no matter what maxAge is.
                        particleData.currentPosition = 0.5f * particleData.accelaration * ratioComplete * ratioComplete + particleData.direction * ratioComplete + particleData.orginalPosition;

                        //modify alpha                        
                        float alpha = 1 - ratioComplete;
                        // A float alpha from 1 down to 0, fading linearly over the life.
                        particleData.modColor = new Color(particleData.modColor.R, particleData.modColor.G, particleData.modColor.B, alpha);

                        //modify scale with a simple formula
                        //basically the distance from the centre of the explosion
                        //as opposed to the age of the particle
                        Vector2 local = particleData.currentPosition - particleData.orginalPosition;
                        float distanceFromCentre = local.Length();

                        float explosionTotalSize = 50 + distanceFromCentre;
                        // Scale grows with distance: 50/200 = 0.25 at the centre, 0.75 at 100
                        // units out.
                        particleData.scaling = explosionTotalSize / 200f; //edited for explosion of size 200pixels
                    }
                    _particleListForExplosions[i] = particleData;
                }
            }
        }

        #endregion

        #region Data types

        /// <summary>
        /// A text popup (floating or stationary).
        /// </summary>
        private class TextData
        {
            /// <summary>
            /// Because this is a class, reading an element in UpdateTexts and writing it back
            /// stores the same reference.
            /// </summary>
            public bool isActive;
            public bool isUsingCamera;
            public string text;
            public float currentAge;
            public float maxAge;
            public Vector2 currentPosition;
            public Vector2 orginalPosition;
            public Vector2 direction;
            public float speed;
            public float startScale;
            public float currentScale;
            public float maxExtraScale;
            public Color color;
            public Color shadowColor;
        }

        /// <summary>
        /// A pulsing rectangle highlight with a description.
        /// </summary>
        private struct HighlightData
        {
            /// <summary>
            /// Stored in the list by value; any change has to be written back to the list slot.
            /// </summary>
            public bool isActive;
            public bool deletionIsRequested;
            public float currentAge;
            public float maxAge;
            public float pulseFreq;
            /// <summary>
            /// Kept from the previous frame so that the expiry and deletion checks use the last
            /// computed pulse.
            /// </summary>
            public float pulse;
            public Vector2 lineTopOrigin;
            public Vector2 lineBottomOrigin;
            public Vector2 lineLeftOrigin;
            public Vector2 lineRightOrigin;
            public Vector2 lineTopScale;
            public Vector2 lineBottomScale;
            public Vector2 lineLeftScale;
            public Vector2 lineRightScale;
            public float currentScale;
            public float maxExtraScale;
            public Color color;
            public Color shadowColor;
            public string desc;
            public Vector2 descLoc;
        }

        /// <summary>
        /// A single non-Mercury explosion particle.
        /// </summary>
        private struct ParticleData
        {
            /// <summary>
            /// Stored by value, like HighlightData, so updates copy, change and write back.
            /// </summary>
            public bool isActive;
            public float currentAge;
            public float maxAge;
            public Vector2 currentPosition;
            public Vector2 orginalPosition;
            public Vector2 accelaration;
            public Vector2 direction;
            public float scaling;
            public Color modColor;
        }

        #endregion
    }
}
