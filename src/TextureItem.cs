using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace GP
{
  /// <summary>
  /// A texture drawn with its Origin at Position. Scale is one float, as the game hands it on to
  /// Flora.
  /// </summary>
  public class TextureItem : Item
  {
    public float Rotation;
    public float Scale;
    public Vector2 Origin;
    /// <summary>
    /// The editor's file name, e.g. "GrassProps-B.png"; the game tells flora kinds by it.
    /// </summary>
    public string texture_filename;
    /// <summary>
    /// The content name the texture is loaded by, e.g. "Content/Textures/Levels/GrassProps-B".
    /// </summary>
    public string asset_name;
    [XmlIgnore] public Texture2D texture;

    public override void load(ContentManager cm)
    {
      texture = cm.Load<Texture2D>(asset_name);
    }
    public override void draw(SpriteBatch sb)
    {
      sb.Draw(texture, Position, null, Color.White, Rotation, Origin, Scale, SpriteEffects.None, 0);
    }
  }
}
