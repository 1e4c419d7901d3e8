using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace GP
{
  public class Layer
  {
    // attributes
    [XmlAttribute] public string Name;
    [XmlAttribute] public bool Visible;
    public List<Item> Items;
    /// <summary>
    /// Parallax factor for the camera. The medal-times file keeps the gold (X) and silver (Y)
    /// seconds here.
    /// </summary>
    public Vector2 ScrollSpeed;

    // methods
    public Layer()
    {
      Items = new List<Item>();
    }
    /// <summary>
    /// Draws the visible items of a visible layer, in list order.
    /// </summary>
    public void draw(SpriteBatch sb)
    {
      if (!Visible) return;
      foreach (Item i in Items)
      {
        if (i.Visible) i.draw(sb);
      }
    }
    /// <summary>
    /// Returns the first item with this exact name, or null.
    /// </summary>
    public Item GetItemByName(string name)
    {
      foreach (Item i in Items)
      {
        if (i.Name == name) return i;
      }
      return null;
    }
    /// <summary>
    /// Returns the first rectangle (Position = top-left, edges included) holding the point, or null.
    /// localPoint gets the point's offset from the rectangle's centre, where its body sits.
    /// </summary>
    public RectangleItem GetRectItemByIntersectingPoint(Vector2 worldPoint, ref Vector2 localPoint)
    {
      foreach (Item i in Items)
      {
        RectangleItem r = i as RectangleItem;
        if (r != null && worldPoint.X >= r.Position.X && worldPoint.X <= r.Position.X + r.Width
          && worldPoint.Y >= r.Position.Y && worldPoint.Y <= r.Position.Y + r.Height)
        {
          localPoint = worldPoint - (r.Position + new Vector2(r.Width, r.Height) / 2);
          return r;
        }
      }
      return null;
    }
    /// <summary>
    /// Returns the first texture item whose drawn texture (placed by Position, Origin, Scale and
    /// Rotation) holds the point, or null. localPoint gets the point's offset from Position, where
    /// its body sits.
    /// </summary>
    public TextureItem GetTextureItemByIntersectingPoint(Vector2 worldPoint, ref Vector2 localPoint)
    {
      foreach (Item i in Items)
      {
        TextureItem t = i as TextureItem;
        if (t == null) continue;
        // back into texture pixels: undo the move, the rotation and the scale, then the origin
        Vector2 p = Vector2.Transform(worldPoint - t.Position, Matrix.CreateRotationZ(-t.Rotation)) / t.Scale + t.Origin;
        if (p.X >= 0 && p.X <= t.texture.Width && p.Y >= 0 && p.Y <= t.texture.Height)
        {
          localPoint = worldPoint - t.Position;
          return t;
        }
      }
      return null;
    }
  }
}
