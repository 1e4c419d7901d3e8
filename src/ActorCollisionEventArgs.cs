/*
 * Carries a collision's position and an audio pan value to event handlers.
 */
using System;
using Microsoft.Xna.Framework;

namespace GP
{
    public class ActorCollisionEventArgs : EventArgs
    {
        public Vector2 Position { get; set; }
        public float PositionPanForAudio { get; set; }
    }
}
