#region File Description
//-----------------------------------------------------------------------------
// CustomProperty.cs
//
// CustomProperty gets used by LevelProperties (& ObjectProperties) that set
// custom storage of level settings.
//
// This allows us to load in the level settings and assing these custom settings
// and name values and descriptions.
//
// Gerbil Physics
//-----------------------------------------------------------------------------
#endregion


using System;
using Microsoft.Xna.Framework;

using GP;

namespace GP
{
    /// <summary>
    /// CustomProperty gets used by LevelProperties (& ObjectProperties) that set
    /// custom storage of level settings.
    /// 
    /// This allows us to load in the level settings and assing these custom settings
    /// and name values and descriptions.
    /// </summary>
    public class CustomProperty
    {
        public string name;
        public object value;

        /// <summary>
        /// Nothing ties value to this type; both are stored exactly as passed.
        /// </summary>
        public Type type;
        
        public string description;

        public CustomProperty()
        {
        } //end constructor

        public CustomProperty(string n, object v, Type t, string d)
        {
            name = n;
            value = v;
            type = t;
            description = d;
        } //end constructor

        /// <summary>
        /// Shallow copy: the clone gets the same value reference, so a mutable object held in value
        /// is shared with the original. Boxed numbers and strings cannot change, so those act as
        /// independent copies.
        /// </summary>
        public CustomProperty clone()
        {
            return new CustomProperty(name, value, type, description);
            
        } //end clone


    } //end class
} //end namespace
