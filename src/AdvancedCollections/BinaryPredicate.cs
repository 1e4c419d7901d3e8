namespace AdvancedCollections
{
    /// <summary>
    /// Binary predicate (e.g. delegate CompareBlocksByName(MyBlock blockA, MyBlock blockB)).
    /// </summary>
    /// <typeparam name="T">The object type (e.g. Block, class, int, byte)</typeparam>
    /// <param name="item1">The first item.</param>
    /// <param name="item2">The second item.</param>
    public delegate bool BinaryPredicate<T>(T item1, T item2);
}
