/*
 * Builds static Farseer ground blocks and draws the rectangular ones as a gradient box with a
 * solid border. The first constructor makes a rectangle body of the given size and, optionally, a
 * matching geom filtered to one collision category, then precomputes the two screen rectangles
 * from the centre and size. The second makes an undrawn polygon body whose geom collides with
 * every category. Both hook the geom's collision and separation events to the Actor handlers and
 * tag body and geom with the same name, and Draw only paints the rectangles computed at
 * construction.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using GP;

namespace GP
{
    public class Ground : Actor
    {
        private Rectangle _textureRect;        
        private Rectangle _textureBorderRect;
        private Color _borderColor;

        public Ground(string tagName, float x, float y, float blockWidth, float blockHeight, bool isDrawn, bool isFailureBlock, bool createGeom, float friction, float restitution, Color gradiantUpperColor, Color gradiantLowerColor, Color borderColor, FarseerGames.FarseerPhysics.PhysicsSimulator physicsSimulator, GameScreen gameScreen, ScreenManager screenManager, CollisionCategory collisionCategory, bool isSilent)
            : base(tagName, x, y, physicsSimulator, gameScreen, screenManager)
        {
            // isDrawn gates both the texture creation below and every Draw call; when false the
            // rectangles are never filled in.
            _supportsDrawing = isDrawn;
            _isFailureBlock = isFailureBlock;
            _isSilent = isSilent;

            _body = BodyFactory.Instance.CreateRectangleBody(_physicsSimulator, blockWidth, blockHeight, 1.0f);
            // Static, so the simulator never moves it; the body sits at the Actor position, which
            // the drawing code below treats as the block's centre.
            _body.IsStatic = true;
            _body.Position = _position;
            _body.MinimumVelocity = 5.0f;
            _body.Tag = _tagName;
            _body.IsFailure = _isFailureBlock;

            if (createGeom == true)
            {
                // Under the SAT narrow phase the box is built from simple rectangle vertices;
                // otherwise the rectangle geom factory is used, and both give a blockWidth by
                // blockHeight box.
                if (PhysicsSimulator.NarrowPhaseCollider == NarrowPhaseCollider.SAT)
                {
                    _geom = GeomFactory.Instance.CreatePolygonGeom(_physicsSimulator, _body, FarseerGames.FarseerPhysics.Collisions.Vertices.CreateSimpleRectangle(blockWidth, blockHeight), 0);                   
                }
                else
                {
                    _geom = GeomFactory.Instance.CreateRectangleGeom(_physicsSimulator, _body, blockWidth, blockHeight);
                }

                _geom.RestitutionCoefficient = restitution;
                _geom.FrictionCoefficient = friction;
                _geom.Tag = _tagName; //same as body               
                // Every ground geom shares group 200, and Farseer skips collisions between geoms
                // of the same non-zero group, so grounds never collide with each other.
                _geom.CollisionGroup = 200; 
                _geom.CollisionCategories = collisionCategory;
                // Category and mask are the same value, so this block only meets geoms whose
                // categories overlap the one passed in.
                _geom.CollidesWith = collisionCategory;  
                              
                _geom.OnCollision += OnCollision;
                _geom.OnSeparation += OnSeparation;
            }

            //gradient fill (create the texure) - a box basically
            if ( _supportsDrawing == true)
            {               
                _texture = DrawingHelper.CreateGradientTexture(Game1.GraphicsDevice, (int)blockHeight - 2, gradiantUpperColor, gradiantLowerColor);
                // Rectangles are centred on x,y using integer division; e.g. x=100, y=50, 40 by 20
                // gives a border rect at (80,40) of 40x20 and, inset by 2 on every side, an inner
                // rect at (82,42) of 36x16.
                _textureBorderRect = new Rectangle((int)x - (int)blockWidth / 2, (int)y - (int)blockHeight / 2, (int)blockWidth, (int)blockHeight);
                int borderwidth = 2;
                _textureRect = new Rectangle((int)x - (int)blockWidth / 2 + borderwidth, (int)y - (int)blockHeight / 2 + borderwidth, (int)blockWidth - 2 * borderwidth, (int)blockHeight - 2 * borderwidth);
                _borderColor = borderColor;
            }
        }

        //for use by polygon grounds... very plain and not drawn
        public Ground(string tagName, float x, float y, bool isDrawn, FarseerGames.FarseerPhysics.Collisions.Vertices vertices, bool isFailureBlock, bool createGeom, float friction, float restitution,
                   Color gradiantUpperColor, Color gradiantLowerColor, Color borderColor, FarseerGames.FarseerPhysics.PhysicsSimulator physicsSimulator, GameplayScreen gameplayScreen, ScreenManager screenManager, bool isSilent)
                    : base(tagName, x, y, physicsSimulator, gameplayScreen, screenManager)
        {
            // This polygon variant is never drawn, whatever isDrawn says.
            _supportsDrawing = false;
            _isFailureBlock = isFailureBlock;
            _isSilent = isSilent;

            _body = BodyFactory.Instance.CreatePolygonBody(_physicsSimulator, vertices, 1.0f);
            _body.IsStatic = true;
            _body.Position = _position;
            _body.MinimumVelocity = 5.0f;
            _body.Tag = tagName;
            _body.IsFailure = _isFailureBlock;

            if (createGeom == true)
            {
                Vector2 centroid = vertices.GetCentroid();
                // The geom is built around the vertex centroid, with zero collision grid cell size
                // and zero offset.
                _geom = GeomFactory.Instance.CreatePolygonGeom(_physicsSimulator, _body, vertices, centroid, 0.0f, 0.0f);

                _geom.RestitutionCoefficient = restitution;
                _geom.FrictionCoefficient = friction;
                _geom.Tag = _tagName; //same as body               
                _geom.CollisionGroup = 200;  
                //no collision filtering
                _geom.CollisionCategories = CollisionCategory.All;
                _geom.CollidesWith = CollisionCategory.All;               
            
                _geom.OnCollision += OnCollision;
                _geom.OnSeparation += OnSeparation;            
            }            
        }

        #region Public methods

        /// <summary>
        /// Ground takes no action on a strong bomb hit.
        /// </summary>
        public override void OnHitByBombStrongly()
        { 
            return;
        }

        public override void Draw(float elapsedTime, SpriteBatch spriteBatch, SpriteFont spriteFont, byte drawAlpha)
        {
            if (_supportsDrawing == false)
            {
                return;
            }           
            // The border colour fills the whole block first, then the gradient is drawn over the
            // inset rect, leaving a 2-pixel frame; both draws go through the screen manager's
            // sprite batch.
            _gameScreen.ScreenManager.SpriteBatch.Draw(_screenManager.blankTexture, _textureBorderRect, _borderColor);
            _gameScreen.ScreenManager.SpriteBatch.Draw(_texture, _textureRect, Color.White);
        }     

        #endregion
    }
}
