using System.Collections.Generic;

namespace AdvancedCollections
{
    /// <summary>
    /// Unordered set of distinct items. Add returns true only when the item was not already in the
    /// set; Remove returns true when it was.
    /// </summary>
    /// <typeparam name="T">The item type (e.g. Geom)</typeparam>
    public class Set<T> : HashSet<T>
    {
    }
}
