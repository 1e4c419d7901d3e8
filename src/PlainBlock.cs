/*
 * A rectangular physics block that is either a plain textured box of a given size or a message
 * block sized to its text. The text is measured in the menu font and multiplied by the scale. Both
 * constructors call CreatePlainBlock, which builds the Farseer body and geometry. Load then fits
 * the visuals to that size. A message block gets a generated rectangle texture and text stretched
 * to the block. A plain block has its texture stretched. Draw renders the sprite, and for messages
 * the text on top, turning with the block.
 */
using System;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;

using GP.Helpers;
using GP.GUI;

namespace GP
{
    public class PlainBlock : Actor
    {
        #region Declarations

        float _width;
        float _height;
        bool _isMessage;
        string _message;
        Vector2 _messageScale;
        Vector2 _messageOrigin;

        /// <summary>
        /// Only the message constructor sets this; plain blocks keep it null.
        /// </summary>
        SpriteFont _spriteFont;
        #endregion


        public PlainBlock(string tagName, float x, float y, float width, float height,
            PhysicsSimulator physicsSimulator, GameScreen gameScreen, ScreenManager screenManager,
            CollisionCategory collisionCategory)
            : base(x, y, physicsSimulator, gameScreen, screenManager)
        {
            // A plain block is dynamic, has no text and uses a scale of 1.
            CreatePlainBlock(tagName, x, y, width, height, physicsSimulator, gameScreen, screenManager, false, string.Empty,
                1f, collisionCategory, false);
        }
        public PlainBlock(string tagName, float x, float y,
            PhysicsSimulator physicsSimulator, GameScreen gameScreen, ScreenManager screenManager,
            String message, float scale, CollisionCategory collisionCategory, bool isStatic)
            : base(x, y, physicsSimulator, gameScreen, screenManager)
        {
            // The menu font must already be loaded when a message block is constructed.
            _spriteFont = _gameScreen.ScreenManager.SpriteFonts.MenuSpriteFont;

            Vector2 size = _spriteFont.MeasureString(message);

            // A message measuring 100×20 at scale 0.5 gives a 50×10 block.
            CreatePlainBlock(tagName, x, y, size.X * scale, size.Y * scale, physicsSimulator, gameScreen, screenManager, true, message,
                scale, collisionCategory, isStatic);
        }
        private void CreatePlainBlock(string tagName, float x, float y, float width, float height,
            PhysicsSimulator physicsSimulator, GameScreen gameScreen, ScreenManager screenManager,
            bool isMessage, String message, float scale, CollisionCategory collisionCategory, bool isStatic)
        {
            base._supportsDrawing = true;
            base._isFailureBlock = false;
            _tagName = tagName;

            _isMessage = isMessage;
            _message = message;
            _scale = new Vector2(scale, scale);
            _messageScale = new Vector2(scale, scale);
            _width = width;
            _height = height;

            // Message blocks weigh 0.5 instead of 2.
            float mass = 2f;
            if (_isMessage)
            {
                mass = 0.5f;
            }

            // The 20 units of padding also appear in Load's texture and origin. The body, the
            // geometry and the texture must use the same padded width to stay aligned.
            float messageExtraWidth = 0f;
            if (_isMessage)
            {
                messageExtraWidth = 20f;
            }

            _body = BodyFactory.Instance.CreateRectangleBody(_physicsSimulator, _width + messageExtraWidth, _height, mass);
            _body.Position = _position;
            _body.Tag = _tagName;
            _body.IsFailure = _isFailureBlock;
            _body.IsIgnoredByThreshold = true;
            _body.IsStatic = isStatic;
            // Each block starts with a random spin from RandomHelper.NextFloat(-1000, 1000).
            _body.ApplyAngularImpulse(RandomHelper.NextFloat(-1000, 1000));

            _geom = GeomFactory.Instance.CreatePolygonGeom(_physicsSimulator, _body,
                Vertices.CreateSimpleRectangle(_width + messageExtraWidth, _height), 0);
            _geom.FrictionCoefficient = 1f;
            _geom.RestitutionCoefficient = 0.1f;
            _geom.Tag = _tagName;
            // Category and mask are the same value, so the block collides only with geometry whose
            // categories overlap this one.
            _geom.CollisionCategories = collisionCategory;
            _geom.CollidesWith = collisionCategory;
            _geom.OnCollision += new CollisionEventHandler(OnCollision);
            _geom.OnSeparation += new SeparationEventHandler(OnSeparation);
        }
        public override void Load(Texture2D texture, Vector2? useThisNonCenterOrigin)
        {
            base.Load(texture, useThisNonCenterOrigin);

            // A message block replaces any texture passed in with a generated rectangle already at
            // the padded size. This is why the sprite scale goes back to 1 and the origin is the
            // centre of the padded rectangle.
            if (_isMessage)
            {
                _texture = DrawingHelper.CreateRectangleTexture(GP.Game1.GraphicsDevice,
                    ((int)_width + 20), (int)_height, 2,
                    0, 0,
                    Dashboard.LetterTopLeft, Color.DarkGray, Dashboard.LetterBottomLeft);

                _scale = new Vector2(1f, 1f);
                _origin = new Vector2((_width + 20) / 2f, _height / 2f);
                Vector2 size = _spriteFont.MeasureString(_message);
                // The text is stretched to the unpadded width and height, leaving 10 units of
                // margin on each side. Continuing the 50×10 example, 50 / 100 and 10 / 20 give a
                // text scale of 0.5, matching the constructor's scale.
                float messageScaleX = _width / size.X;
                float messageScaleY = _height / size.Y;
                _messageScale = new Vector2(messageScaleX, messageScaleY);
                _messageOrigin = new Vector2(size.X / 2f, size.Y / 2f);
            }
            else if (_texture != null)
            {
                // A 64×32 texture on a 128×32 block gives a scale of (2, 1).
                float scaleX = _width / _texture.Width;
                float scaleY = _height / _texture.Height;
                _scale = new Vector2(scaleX, scaleY);
            }
        }
        public override void OnHitByBombStrongly()
        { 
        }

        /// <summary>
        /// Swaps the texture without recomputing _scale, so a texture of another size draws at the
        /// old scale.
        /// </summary>
        public void SetTexture(Texture2D texture)
        {
            _texture = texture;
        }
        public override void Draw(float elapsedTime, SpriteBatch spriteBatch, SpriteFont spriteFont, Byte drawAlpha)
        {
            base.Draw(elapsedTime, spriteBatch, spriteFont, drawAlpha);

            if (_isMessage)
            {
                Color color = Color.LightBlue;
                color.A = drawAlpha;
                // The text is drawn after the sprite, so it appears on top. It uses the block's
                // rotation and a centred origin, so it turns with the block.
                spriteBatch.DrawString(_spriteFont, _message, _position, color,
                    _rotation, _messageOrigin, _messageScale, SpriteEffects.None, 0);
            }
        }
    }
}
