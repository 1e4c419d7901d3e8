using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GP
{
    /// <summary>
    /// One pooled bullet hole: a texture drawn on the actor it hit, turning with that actor.
    /// </summary>
    public class BulletHole
    {
        public Actor Actor { get; set; }
        public Texture2D Texture { get; set; }
        /// <summary>
        /// The texture point placed on the actor's position.
        /// </summary>
        public Vector2 Origin { get; set; }
        public float Scale { get; set; }
        public bool IsBeingUsed { get; set; }

        /// <summary>
        /// Clears the slot for reuse.
        /// </summary>
        public void Initialise()
        {
            Actor = null;
            Texture = null;
            Origin = Vector2.Zero;
            Scale = 1;
            IsBeingUsed = false;
        }
    }
}
