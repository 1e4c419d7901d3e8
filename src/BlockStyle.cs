using Microsoft.Xna.Framework;

namespace GP
{
    /// <summary>
    /// Based on co-ordinates (left, top, width, height), origin, rotation (x, y, rot), and text.
    /// </summary>
    public enum BlockStyle
    {
        //block shapes
        Rectangle,
        /// <summary>
        /// Shapes a block can be built from.
        /// </summary>
        Circle,
        Pyramid,
        Prism = Pyramid,
        Path, 
    }
}
