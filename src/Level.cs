/*
 * Reads a level from an XML file with XmlSerializer and removes every layer and item whose name
 * starts with "comment". It then restores each remaining item's associations and loads its
 * content, and offers name lookups, drawing and typed custom-property reads. The static name tests
 * are predicates for RemoveAll and other filters.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace GP
{
  public class Level
  {
    // attributes
    [XmlAttribute] public string Name;
    [XmlAttribute] public bool Visible;
    public List<Layer> Layers;    
    public SerializableDictionary CustomProperties;

    // methods
    public Level()
    {
      // XmlSerializer calls this parameterless constructor, so these defaults exist before
      // deserialized values replace them.
      Visible = true;
      Layers = new List<Layer>();
      CustomProperties = new SerializableDictionary();
    }  // the initializer is only used for constructing an empty level manually
    public static Level FromFile(string filename, ContentManager cm)
    {
      FileStream inFile = File.Open(filename,FileMode.Open,FileAccess.Read);
      XmlReaderSettings settings = new XmlReaderSettings();
      // With DTDs prohibited, any DTD in the file makes the reader throw, and the null resolver
      // stops it from fetching external resources.
      settings.DtdProcessing = DtdProcessing.Prohibit;
      settings.XmlResolver = null;
      XmlSerializer serializer = new XmlSerializer(typeof(Level));
      Level level;
      try
      {
        level = (Level)serializer.Deserialize(XmlReader.Create(inFile, settings));
      }
      finally
      {
        // The file is closed even if deserialization throws; the exception still reaches the
        // caller.
        inFile.Close();
      }
      // Comment layers are dropped before the item loop, so their items never get associations
      // restored or content loaded.
      level.Layers.RemoveAll(BeginsWithComment);  // get rid of comment layers
      foreach (Layer layer in level.Layers)
      {
        layer.Items.RemoveAll(Item.BeginsWithComment);  //get rid of comment items
        foreach (Item i in layer.Items)
        {
          // Associations are resolved against the whole level, and this happens before the item's
          // content is loaded.
          i.CustomProperties.RestoreItemAssociations(level);
          i.load(cm);
        }
      }
      return level;
    } 
      // a static “constructor” to initialize a level from a file
    public static bool BeginsWithComment(Layer layer)
    {
      string name = layer.Name;
      // The test is strictly longer than 7, so a layer named exactly "comment" is kept while
      // "Comment1" is removed. The comparison ignores case.
      if (name.Length > 7 && name.Substring(0, 7).ToLower() == "comment")
          return true;
      return false;
    }
    public static bool DoesNotBeginWithDraw(Layer layer)
    {
      string temp = layer.Name;
      // A layer named just "draw" counts as not beginning with draw, but "DrawTrees" does.
      if (temp.Length > 4 && temp.Substring(0, 4).ToLower() == "draw")
          return false;
      return true;
    }
    public static bool DoesBeginWithDraw_Foreground_(Layer layer)
    {
      string temp = layer.Name;
      // The name needs at least one character after the 16-character "draw_foreground_" prefix.
      if (temp.Length > 16 && temp.Substring(0, 16).ToLower() == "draw_foreground_")
        return true;
      return false;
    }
    public Item getItemByName(string name)
    {
      // The first match in layer order wins.
      foreach (Layer layer in Layers)
      {
        Item i = layer.GetItemByName(name);
        if (i != null)
        {
          return i;
        }
      }
      return null;
    }
    public Layer GetLayerByName(string name)
    {
      foreach (Layer layer in Layers)
      {
        if (layer.Name == name) return layer;
      }
      return null;
    }
    public void draw(SpriteBatch sb)
    {
      foreach (Layer l in Layers) l.draw(sb);
    }
    public bool GetCustomProperty(string propertyName, ref Vector2 vect)
    {
      // The key must exist and its stored type must match exactly. Otherwise the ref argument is
      // left untouched and false is returned.
      if (CustomProperties.ContainsKey(propertyName) && CustomProperties[propertyName].type == typeof(Vector2))
      {
        vect = (Vector2)CustomProperties[propertyName].value;
        return true;
      }
      return false;
    }
    public bool GetCustomProperty(string propertyName, ref bool b)
    {
      if (CustomProperties.ContainsKey(propertyName) && CustomProperties[propertyName].type == typeof(bool))
      {
        b = (bool)CustomProperties[propertyName].value;
        return true;
      }
      return false;
    }
    public bool GetCustomProperty(string propertyName, ref Color col)
    {
      if (CustomProperties.ContainsKey(propertyName) && CustomProperties[propertyName].type == typeof(Color))
      {
        col = (Color)CustomProperties[propertyName].value;
        return true;
      }
      return false;
    }
    public bool GetCustomProperty(string propertyName, ref string str)
    {
      if (CustomProperties.ContainsKey(propertyName) && CustomProperties[propertyName].type == typeof(string))
      {
        str = (string)CustomProperties[propertyName].value;
        return true;
      }
      return false;
    }
    public bool GetCustomProperty(string propertyName, ref float floater)
    {
      // Only a property stored as Vector2 succeeds here, and its X component is written to the
      // float.
      if (CustomProperties.ContainsKey(propertyName) && CustomProperties[propertyName].type == typeof(Vector2))
      {
        Vector2 v = (Vector2)CustomProperties[propertyName].value;
        floater = v.X;
        return true;
      }
      return false;
    }
  }
}
