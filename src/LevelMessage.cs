using GP;
using Microsoft.Xna.Framework;

namespace GP
{
    /// <summary>
    /// Information about a level message
    /// </summary>
    public struct LevelMessage
    {
        /// <summary>
        /// World space position for this message
        /// </summary>
        public Vector2 Position;

        /// <summary>
        /// ID for this message
        /// </summary>
        public MessageID MessageID;
    }
}
