using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace GP
{
  /// <summary>
  /// Custom properties by name, kept in GLEED2D's XML form: a Property element with Name, Type and
  /// Description attributes holding one value element, e.g.
  /// &lt;Property Name="Bombs" Type="Vector2" Description=""&gt;&lt;Vector2&gt;&lt;X&gt;3&lt;/X&gt;&lt;Y&gt;0&lt;/Y&gt;&lt;/Vector2&gt;&lt;/Property&gt;.
  /// Types: string (&lt;string&gt;), bool (&lt;boolean&gt;), Vector2 (X, Y), Color (R, G, B, A) and
  /// Item (&lt;string&gt; with the linked item's name, see RestoreItemAssociations).
  /// </summary>
  public class SerializableDictionary : Dictionary<string, CustomProperty>, IXmlSerializable
  {
    /// <summary>
    /// Sets value and returns true only when the property exists and is stored as a T; otherwise
    /// value is left unchanged and false is returned.
    /// </summary>
    public bool GetValue<T>(string name, ref T value)
    {
      if (!ContainsKey(name) || this[name].type != typeof(T))
        return false;
      value = (T)this[name].value;
      return true;
    }
    public XmlSchema GetSchema()
    {
      return null;
    }
    /// <summary>
    /// The reader may keep whitespace (Level.FromFile does not drop it), so indented files are read
    /// too. A colour's PackedValue is ignored: its byte order differs between frameworks, and R, G,
    /// B, A say the same.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
      bool isEmpty = reader.IsEmptyElement;
      reader.ReadStartElement();
      if (isEmpty) return;
      while (reader.MoveToContent() == XmlNodeType.Element)
      {
        XElement property = (XElement)XNode.ReadFrom(reader);
        XElement v = property.Elements().First();
        string name = (string)property.Attribute("Name");
        object value = v.Value;
        Type type = typeof(string);
        switch ((string)property.Attribute("Type"))
        {
          case "bool":
            value = (bool)v;
            type = typeof(bool);
            break;
          case "Vector2":
            value = new Vector2((float)v.Element("X"), (float)v.Element("Y"));
            type = typeof(Vector2);
            break;
          case "Color":
            value = new Color((int)v.Element("R"), (int)v.Element("G"), (int)v.Element("B"), (int)v.Element("A"));
            type = typeof(Color);
            break;
          case "Item":
            type = typeof(Item);
            break;
        }
        this[name] = new CustomProperty(name, value, type, (string)property.Attribute("Description"));
      }
      reader.ReadEndElement();
    }
    public void WriteXml(XmlWriter writer)
    {
      foreach (KeyValuePair<string, CustomProperty> pair in this)
      {
        CustomProperty p = pair.Value;
        string type = "string";
        XElement v = new XElement("string", p.value);
        if (p.type == typeof(bool))
        {
          type = "bool";
          v = new XElement("boolean", p.value);
        }
        else if (p.type == typeof(Vector2))
        {
          Vector2 vect = (Vector2)p.value;
          type = "Vector2";
          v = new XElement("Vector2", new XElement("X", vect.X), new XElement("Y", vect.Y));
        }
        else if (p.type == typeof(Color))
        {
          Color col = (Color)p.value;
          type = "Color";
          v = new XElement("Color", new XElement("R", col.R), new XElement("G", col.G), new XElement("B", col.B), new XElement("A", col.A));
        }
        else if (p.type == typeof(Item))
        {
          type = "Item";
          v = new XElement("string", p.value is Item ? ((Item)p.value).Name : p.value);
        }
        new XElement("Property", new XAttribute("Name", pair.Key), new XAttribute("Type", type), new XAttribute("Description", p.description ?? ""), v).WriteTo(writer);
      }
    }
    /// <summary>
    /// Replaces the item name held by each Item property with that item of the level (null when no
    /// item has the name). Called once, after the whole level is read.
    /// </summary>
    public void RestoreItemAssociations(Level level)
    {
      foreach (CustomProperty p in Values)
      {
        if (p.type == typeof(Item)) p.value = level.getItemByName((string)p.value);
      }
    }
  }
}
