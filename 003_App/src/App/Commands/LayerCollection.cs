using System.Collections.Generic;

namespace App.Commands
{
    /// <summary>
    /// The asset set of a map drawn from layer stacks of its own: the stacks are the map's visual
    /// layers, so this set holds no layer itself; it keeps the stacks.
    /// </summary>
    public sealed class LayerCollection : AssetCollectionSet
    {
        public LayerCollection(IEnumerable<AssetCollectionSet> stacks)
        {
            Stacks = new List<AssetCollectionSet>(stacks);
        }

        public List<AssetCollectionSet> Stacks { get; }
    }
}
