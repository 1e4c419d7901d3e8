using Microsoft.Xna.Framework;

namespace GP
{
  /// <summary>
  /// Position is the top-left corner.
  /// </summary>
  public class RectangleItem : Item
  {
    public float Width;
    public float Height;
    public Color FillColor;
  }
}
