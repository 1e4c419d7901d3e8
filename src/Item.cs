using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace GP
{
  /// <summary>
  /// One GLEED2D item; the file names its kind with xsi:type.
  /// </summary>
  [XmlInclude(typeof(TextureItem))]
  [XmlInclude(typeof(RectangleItem))]
  [XmlInclude(typeof(PathItem))]
  public class Item
  {
    // attributes
    [XmlAttribute] public string Name;
    [XmlAttribute] public bool Visible;
    /// <summary>
    /// A field, so that callers can move an item by its X or Y alone.
    /// </summary>
    public Vector2 Position;
    public SerializableDictionary CustomProperties;

    // methods
    public Item()
    {
      CustomProperties = new SerializableDictionary();
    }
    /// <summary>
    /// Same rule as Level.BeginsWithComment(Layer).
    /// </summary>
    public static bool BeginsWithComment(Item item)
    {
      string name = item.Name;
      if (name.Length > 7 && name.Substring(0, 7).ToLower() == "comment")
          return true;
      return false;
    }
    /// <summary>
    /// Loads what the item needs to draw; only texture items need anything.
    /// </summary>
    public virtual void load(ContentManager cm)
    {
    }
    public virtual void draw(SpriteBatch sb)
    {
    }
    /// <summary>
    /// Each overload sets its ref argument and returns true only when the property exists and has
    /// the matching stored type, as Level.GetCustomProperty does.
    /// </summary>
    public bool GetCustomProperty(string propertyName, ref Vector2 vect)
    {
      return CustomProperties.GetValue(propertyName, ref vect);
    }
    public bool GetCustomProperty(string propertyName, ref bool b)
    {
      return CustomProperties.GetValue(propertyName, ref b);
    }
    public bool GetCustomProperty(string propertyName, ref Color col)
    {
      return CustomProperties.GetValue(propertyName, ref col);
    }
    public bool GetCustomProperty(string propertyName, ref string str)
    {
      return CustomProperties.GetValue(propertyName, ref str);
    }
    /// <summary>
    /// GLEED2D has no float type: a float is stored as a Vector2 and read from its X.
    /// </summary>
    public bool GetCustomProperty(string propertyName, ref float floater)
    {
      Vector2 v = Vector2.Zero;
      if (!CustomProperties.GetValue(propertyName, ref v))
        return false;
      floater = v.X;
      return true;
    }
  }
}
