using System.Collections.Generic;
using System.Linq;

public static class CollectionHelper
{
    /// <summary>
    /// True when the sequence holds at least one item.
    /// </summary>
    public static bool HasItems<T>(IEnumerable<T> items)
    {
        return items.Any();
    }
}
