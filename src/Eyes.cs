using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GP
{
    /// <summary>
    /// A gerbil's eyes: one pair per tile of its block, drawn over the face from the sprite-sheet
    /// entries EyeWhite and EyePupil. They move, turn and scale with the block. The pupils look at
    /// the tracked target while EyeState is Tracking, and straight ahead otherwise.
    /// </summary>
    public class Eyes
    {
        /// <summary>
        /// Centre of the right eye from the centre of a face tile, in pixels of a 128-pixel face
        /// frame (the tile size Actor.AddToOriginList assumes). The left eye mirrors it.
        /// </summary>
        private static readonly Vector2 _eyeOffset = new Vector2(24, -14);

        private Block _owner;
        private ScreenManager _screenManager;
        private GameScreen _gameScreen;
        private Texture2D _texture;
        private Vector2 _scale;
        private Rectangle _rectangleWhite;
        private Rectangle _rectanglePupil;
        private List<Vector2> _originList = new List<Vector2>();
        private Vector2 _pupilOffset;
        private EyeState _eyeState;
        private EyeStateTracking _eyeStateTracking;
        private Vector2 _eyeStateTrackingTarget;

        public EyeState EyeState { set { _eyeState = value; } }
        public EyeStateTracking EyeStateTracking { set { _eyeStateTracking = value; } }
        /// <summary>
        /// World position looked at; while tracking the cursor, Update follows the cursor itself.
        /// </summary>
        public Vector2 EyeStateTrackingTarget { set { _eyeStateTrackingTarget = value; } }

        public Eyes(Block owner, ScreenManager screenManager, GameScreen gameScreen)
        {
            _owner = owner;
            _screenManager = screenManager;
            _gameScreen = gameScreen;
        }

        /// <summary>
        /// Takes the texture and tile scale the block draws its face with, and its image config
        /// ("1x1", "2x1", "Circle", ...), which gives the number of tiles.
        /// </summary>
        public void Load(Texture2D texture, Vector2 scale, string imageConfigString)
        {
            _texture = texture;
            _scale = scale;
            _rectangleWhite = _screenManager.GlobalSpriteSheet.SourceRectangle("EyeWhite");
            _rectanglePupil = _screenManager.GlobalSpriteSheet.SourceRectangle("EyePupil");
            Actor.AddToOriginList(_originList, imageConfigString, _rectangleWhite, new Vector2(-_eyeOffset.X, _eyeOffset.Y));
            Actor.AddToOriginList(_originList, imageConfigString, _rectangleWhite, _eyeOffset);
        }

        public void Update(float elapsedTime)
        {
            Vector2 look = Vector2.Zero;
            if (_eyeState == EyeState.Tracking && _eyeStateTracking != EyeStateTracking.Nothing)
            {
                if (_eyeStateTracking == EyeStateTracking.Cursor)
                    _eyeStateTrackingTarget = _gameScreen.CursorPositionWorldCoords;

                // Direction to the target in the block's own frame. The pupil goes to the rim of
                // the white, and less far for a target within 100 units.
                Vector2 direction = Vector2.Transform(_eyeStateTrackingTarget - _owner.Position, Matrix.CreateRotationZ(-_owner.Rotation));
                float distance = direction.Length();
                if (distance > 0)
                    look = direction / distance * ((_rectangleWhite.Width - _rectanglePupil.Width) / 2f) * Math.Min(distance / 100f, 1);
            }
            // The pupils glide to where they look rather than jump.
            _pupilOffset = Vector2.Lerp(_pupilOffset, look, Math.Min(elapsedTime * 10, 1));
        }

        public void Draw(float elapsedTime, SpriteBatch spriteBatch, SpriteFont spriteFont, byte drawAlpha)
        {
            Color color = Color.White;
            color.A = drawAlpha;
            // Moves each origin from the white's centre to the pupil's, shifted by the look.
            Vector2 pupilOriginOffset = new Vector2(_rectanglePupil.Width - _rectangleWhite.Width, _rectanglePupil.Height - _rectangleWhite.Height) / 2f - _pupilOffset;
            foreach (Vector2 origin in _originList)
            {
                spriteBatch.Draw(_texture, _owner.Position, _rectangleWhite, color, _owner.Rotation, origin, _scale, SpriteEffects.None, 0);
                spriteBatch.Draw(_texture, _owner.Position, _rectanglePupil, color, _owner.Rotation, origin + pupilOriginOffset, _scale, SpriteEffects.None, 0);
            }
        }
    }
}
