using System;
using System.Collections.Generic;
using System.Linq;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

/**
 * This class holds the code for the threshold that blocks come from.
 */

namespace GP
{
    /// <summary>
    /// This class defines an entryway for blocks to come into the physics simulation. It
    /// translates a visible rectangle on the screen and translates it into physics code, whose
    /// structure is different depending on the type of threshold that is made, either threshold
    /// is composed only of a line, or a rectangle. Handles success and failure logic.
    /// </summary>
    public class Threshold : Actor
    {
        /// <summary>
        /// When we have a threshold, it's always a horizontal line, and here, this holds the
        /// far end of the line from _position.
        /// </summary>
        private Vector2 _endPosition;

        /// <summary>
        /// The area that gameplay-relevant bodies are tested against for success or failure.
        /// </summary>
        protected AABB _aabbSuccess;

        /// <summary>
        /// This member tells us how long this threshold will wait before counting all the
        /// Actors as below the threshold in terms of gameplay. Sometimes gameplay stalls
        /// for a short duration, and this value can help us ignore those moments so the game
        /// doesn't crap out into failure mode.
        /// </summary>
        private float _failureTimeTotal;

        /// <summary>
        /// The corner points of the threshold when it is a rectangle.
        /// </summary>
        private List<Vector2> _rectPoints;
        /// <summary>
        /// _height is used only for the rectangle form. A line threshold uses only _width.
        /// </summary>
        private float _width;
        private float _height;

        private LineBrush _lineBrushBorder;
        private LineBrush _lineBrushInner;
        private CircleBrush _circleBrush;

        /// <summary>
        /// Counts down from _failureTimeTotal only while no weapons are left and not all relevant
        /// bodies are inside. In every other case it is restored to the full value.
        /// </summary>
        private float _timerFailure;
        /// <summary>
        /// Seconds the success condition must hold before the level passes. It is restored to 0.8
        /// after each pass event and whenever a relevant body leaves the zone.
        /// </summary>
        private float _timerSuccess = 0.8f;
        private bool _successNeedsStillnessCheck;
        private bool _successIsInstant;

        private bool _isProperRectangle;

        private bool _isSuccess;
        public AABB AabbSuccess
        {
            get { return _aabbSuccess; }
        }

        /// <summary>
        /// Static, so handlers are shared by every threshold and both events are raised with a null
        /// sender. The empty delegate lets them be raised with no subscribers.
        /// </summary>
        public static event EventHandler<ThresholdEventArgs> EventOnLevelPassed = delegate { };
        public static event EventHandler<EventArgs> EventOnLevelFailed = delegate { };

        public Threshold(
                 bool isSuccess, Vector2 position,
                 float width, float height,
                 bool isProperRectangle, bool successNeedsStillnessCheck, bool successIsInstant,
                 float failureTime,
                 PhysicsSimulator physicsSimulator, GameplayScreen gameplayScreen, ScreenManager screenManager)
            : base(position, physicsSimulator, gameplayScreen, screenManager)
        {
            _isSuccess = isSuccess;
            _supportsDrawing = true;
            _isFailureBlock = false;
            _failureTimeTotal = failureTime;

            _successNeedsStillnessCheck = successNeedsStillnessCheck;
            _successIsInstant = successIsInstant;

            _isProperRectangle = isProperRectangle;
            _width = width;
            _height = height;

            if (_isProperRectangle)
            {
                // Corners in drawing order: top-left, top-right, bottom-right, bottom-left.
                // Consecutive points form edges, and Draw closes the last one back to the first.
                _rectPoints = new List<Vector2>(4);
                _rectPoints.Add(_position);
                _rectPoints.Add(new Vector2(_position.X + _width, _position.Y));
                _rectPoints.Add(new Vector2(_position.X + _width, _position.Y + _height));
                _rectPoints.Add(new Vector2(_position.X, _position.Y + _height));
            }
            else
            {
                // The line overshoots the width by 20, e.g. X 100 and width 300 give an end X of
                // 420.
                _endPosition = new Vector2(_position.X  + _width+ 20f, _position.Y);
            }

            _timerFailure = _failureTimeTotal;
        }
        public override void Load(Texture2D texture, Vector2? useThisNonCenterOrigin)
        {
            base.Load(texture, useThisNonCenterOrigin);

            Vector2 min = _position;

            Vector2 max;
            if (_isProperRectangle)
            {
                max = new Vector2(_position.X + _width, _position.Y + _height);
            }
            else
            {
                // For a line, the test area runs from the line down to Y 1100, so "below the line"
                // means inside this box. For example, a line at Y 600 gives a box spanning Y 600
                // to 1100.
                max = new Vector2(_endPosition.X, 1100f);
            }
 
            _aabbSuccess = new AABB(ref min, ref max);

            Color borderColor = Dashboard.ThresholdLineBorderColor;
            Color lineColor = Dashboard.ThresholdLineColor;

            // A failure zone draws in red, with a partly transparent border (alpha 180).
            if (!_isSuccess)
            {
                borderColor = Color.Red;
                borderColor.A = 180;
                lineColor = Color.Red;
            }

            _lineBrushBorder = new LineBrush(5, borderColor);
            _lineBrushBorder.Load(Game1.GraphicsDevice);

            _lineBrushInner = new LineBrush(2, lineColor);
            _lineBrushInner.Load(Game1.GraphicsDevice);

            _circleBrush = new CircleBrush(4, lineColor, borderColor);
            _circleBrush.Load(Game1.GraphicsDevice);
        }
        public override void Draw(float elapsedTime, SpriteBatch spriteBatch, SpriteFont spriteFont, byte drawAlpha)
        {
            if (_isProperRectangle)
            {
                // Draws edges 0-1, 1-2 and 2-3 with a dot at corners 1 to 3. The closing edge 3-0
                // and the dot at corner 0 follow the loop.
                for (int i = 1; i < _rectPoints.Count; i++)
                {
                    Vector2 point1 = _rectPoints[i - 1];

                    _lineBrushBorder.Draw(spriteBatch, point1, _rectPoints[i]);
                    _lineBrushInner.Draw (spriteBatch, point1, _rectPoints[i]);

                    _circleBrush.Draw(spriteBatch, _rectPoints[i]);
                }

                _lineBrushBorder.Draw(spriteBatch, _rectPoints[_rectPoints.Count - 1], _rectPoints[0]);
                _lineBrushInner.Draw (spriteBatch, _rectPoints[_rectPoints.Count -1], _rectPoints[0]);

                _circleBrush.Draw(spriteBatch, _rectPoints[0]);

                return;
            }

            _lineBrushBorder.Draw(spriteBatch, _position, _endPosition);
            _lineBrushInner .Draw(spriteBatch, _position, _endPosition);
        }
        /// <summary>
        /// Bomb hits have no effect on a threshold.
        /// </summary>
        public override void OnHitByBombStrongly()
        {
            return;
        }
        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);

            // A success zone handles both passing and running out of weapons. A failure zone fails
            // as soon as any relevant body enters it.
            if (_isSuccess)
            {
                UpdateSuccess(elapsedTime);
            }
            else
            {
                UpdateFailure(elapsedTime);
            }
        }
        private void UpdateFailure(float elapsedTime)
        {
            // No timer here, so failure is raised on every update while a body is inside.
            if (AnyBodyIsBelowThreshold())
            {
                OnLevelFailed();
            }
        }
        private void UpdateSuccess(float elapsedTime)
        {
            if (AllBodiesAreBelowThreshold())
            {
                if (!_successNeedsStillnessCheck || (_successNeedsStillnessCheck && AllBodiesAreStill()))
                {
                    _timerSuccess -= elapsedTime;
                    // The failure countdown starts over whenever the pass condition holds.
                    _timerFailure = _failureTimeTotal;

                    // _successIsInstant skips the wait, but the timer is still decremented.
                    if (_timerSuccess <= 0f || _successIsInstant)
                    {
                        // These flags are fixed, so a pass always reports not cool, not single and
                        // fast.
                        bool isCool = false;
                        bool isSingle = false;
                        bool isFast = true;

                        OnLevelPassed(isCool, isSingle, isFast);

                        _timerSuccess = 0.8f;
                    }
                }
            }
            else
            {
                // The bodies must stay for the whole success time without leaving.
                _timerSuccess = 0.8f;

                // Running out of weapons fails the level only after the bodies have been outside
                // the zone for the whole failure time, and still as well if stillness is required.
                if (((GameplayScreen)_gameScreen).NoWeaponsLeft == true)
                {
                    if (!_successNeedsStillnessCheck || (_successNeedsStillnessCheck && AllBodiesAreStill()))
                    {
                        _timerFailure -= elapsedTime;

                        if (_timerFailure <= 0f)
                        {
                            OnLevelFailed();

                            _timerFailure = _failureTimeTotal;
                        }
                    }
                }
                else if (((GameplayScreen)_gameScreen).NoWeaponsLeft == false)
                {
                    //We're not in a position to fail, but also not in a position to win, so we
                    //reset the failure timer to the beginning.
                    _timerFailure = _failureTimeTotal;
                }
            }
        }
        bool AnyBodyIsBelowThreshold()
        {
            // An empty body list never counts as a body inside the zone.
            if (_physicsSimulator.BodyList.Count == 0)
            {
                return false;
            }

            foreach (Body body in _physicsSimulator.BodyList)
            {
                if (body.IsGameplayRelevant)
                {
                    // Only the body's position point is tested, not its shape.
                    if (_aabbSuccess.Contains(body.Position))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        bool AllBodiesAreBelowThreshold()
        {
            // An empty list never passes. A list whose bodies are all irrelevant returns true.
            if (_physicsSimulator.BodyList.Count == 0)
            {
                return false;
            }

            bool allBodiesAreBelowThreshold = true;
            foreach (Body body in _physicsSimulator.BodyList)
            {
                if (body.IsGameplayRelevant)
                {
                    //AABB was translated to fit coordinate system.
                    if (!_aabbSuccess.Contains(body.Position))
                    {
                        allBodiesAreBelowThreshold = false;

                        break;
                    }
                }
            }

            return allBodiesAreBelowThreshold;
        }
        bool AllBodiesAreStill()
        {
            if (_physicsSimulator.BodyList.Count == 0)
            {
                return false;
            }

            bool allBodiesAreStill = true;
            foreach (Body body in _physicsSimulator.BodyList)
            {
                if (body.IsGameplayRelevant)
                {
                    float bodySpeed = body.LinearVelocity.Length();
                    // A speed above 37 in any relevant body means not still. 37 or less counts as
                    // still.
                    if (bodySpeed > 37f)
                    {
                        allBodiesAreStill = false;

                        break;
                    }
                }
            }

            return allBodiesAreStill;
        }
        protected virtual void OnLevelFailed()
        {
            // The sender is null because the event is static.
            EventOnLevelFailed(null, EventArgs.Empty);
        }
        protected virtual void OnLevelPassed(bool isCool, bool isSingle, bool isFast)
        {
            ThresholdEventArgs e = new ThresholdEventArgs();
            e.IsCool = isCool;
            e.IsSingle = isSingle;
            e.IsFast = isFast;

            EventOnLevelPassed(null, e);
        }
    }
}
