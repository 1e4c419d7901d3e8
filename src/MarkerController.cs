/*
 * Places a marker on the edge of a display rectangle so that it points toward a tracked position
 * outside a trigger rectangle. UpdateTrackingPosition is the only method that changes state. It
 * first sets visibility, then places the position into one of five regions: top-left corner, top
 * edge, top-right corner, left side or right side. For that region it sets the position and
 * rotation, which callers read through the three properties. When no region matches, as for points
 * below the trigger or inside it away from its edges, position and rotation keep their previous
 * values.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GP
{
    //accepts a tracking position and calculates and shows a marker on a panel for a tracked object
    //pass in a trigger rectangle and a display rectangle of equal proportions
    public class MarkerController
    {
        #region Variables

        //set coordinates
        protected Vector2 _markerPosition;
        protected float _markerRotation;
        protected bool _markerIsVisible;
        protected Rectangle _rectTrigger;
        protected Rectangle _rectDisplay;

        //temp variable
        protected Vector2 _trackingPosition;

        #endregion

        #region Properties

        public Vector2 MarkerPosition { get { return _markerPosition; } }
        public float MarkerRotation { get { return _markerRotation; } }
        public bool MarkerIsVisible { get { return _markerIsVisible; } }

        #endregion

        #region Initializers

        /// <summary>
        /// The mapping in UpdateTrackingPosition assumes both rectangles have the same proportions
        /// and divides by the trigger's width and height, so a zero-sized trigger gives infinite or
        /// NaN positions.
        /// </summary>
        public MarkerController(Rectangle rectTrigger, Rectangle rectDisplay)
        {
            _rectTrigger = rectTrigger;
            _rectDisplay = rectDisplay;
        }

        #endregion

        #region Marker Controller Methods

        public void UpdateTrackingPosition(Vector2 trackingPosition)
        {
            _trackingPosition = trackingPosition;

            //check visibility, hidden when inside the trigger area or below it
            if (_rectTrigger.Contains(trackingPosition) || _trackingPosition.Y >= _rectTrigger.Bottom)
            {
                _markerIsVisible = false;
            }
            else
            {
                _markerIsVisible = true;
            }

            //figure out where the target is in our grid
            if (_trackingPosition.Y <= _rectTrigger.Top && _trackingPosition.X <= _rectTrigger.Left)
            {
                // Checks run in order and the first match wins, so a point exactly on a corner
                // boundary gets the corner placement.
                _markerPosition.X = _rectDisplay.Left;
                _markerPosition.Y = _rectDisplay.Top;
                _markerRotation = MathHelper.ToRadians(-45);
                return;
            }
            // Example: with trigger Left 100 and Width 200, and display Left 10 and Width 40, a
            // tracked X of 200 gives 10 + 100 * 40 / 200 = 30.
            if (_trackingPosition.Y <= _rectTrigger.Top && _trackingPosition.X >= _rectTrigger.Left && _trackingPosition.X <= _rectTrigger.Right)
            {
                // The tracked X is scaled from the trigger's X range into the display's.
                _markerPosition.X = _rectDisplay.Left + (_trackingPosition.X - _rectTrigger.Left) * _rectDisplay.Width / _rectTrigger.Width;
                _markerPosition.Y = _rectDisplay.Top;
                _markerRotation = MathHelper.ToRadians(0);
                return;
            }
            if (_trackingPosition.Y <= _rectTrigger.Top && _trackingPosition.X >= _rectTrigger.Right)
            {
                _markerPosition.X = _rectDisplay.Right;
                _markerPosition.Y = _rectDisplay.Top;
                _markerRotation = MathHelper.ToRadians(45);
                return;
            }

            // Any Y equal to Top already matched one of the three top checks, so the side regions
            // only take Top < Y <= Bottom.
            if (_trackingPosition.Y >= _rectTrigger.Top && _trackingPosition.Y <= _rectTrigger.Bottom && _trackingPosition.X <= _rectTrigger.Left)
            {
                _markerPosition.X = _rectDisplay.Left;
                _markerPosition.Y = _rectDisplay.Top + (_trackingPosition.Y - _rectTrigger.Top) * _rectDisplay.Height / _rectTrigger.Height;
                _markerRotation = MathHelper.ToRadians(-90);
                return;
            }
            if (_trackingPosition.Y >= _rectTrigger.Top && _trackingPosition.Y <= _rectTrigger.Bottom && _trackingPosition.X >= _rectTrigger.Right)
            {
                _markerPosition.X = _rectDisplay.Right;
                _markerPosition.Y = _rectDisplay.Top + (_trackingPosition.Y - _rectTrigger.Top) * _rectDisplay.Height / _rectTrigger.Height;
                _markerRotation = MathHelper.ToRadians(90);
                return;
            }
        }

        /// <summary>
        /// Does nothing; all work happens in UpdateTrackingPosition.
        /// </summary>
        public void Update(float elapsedTime)
        {

        }
        #endregion
    }
}
