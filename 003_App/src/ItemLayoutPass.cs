// A plain stand-in for the layout pass of the marker overlay, which no source declares: like
// TileGroupSet, which its groups feed, it finds nothing (one empty group list per column).
using System.Collections.Generic;

internal sealed class ItemLayoutPass : ComponentHolderBase
{
    internal ItemLayoutPass(ColumnBuilder column, float decay) : base(column)
    {
    }

    internal void Filter()
    {
    }

    internal List<DepthSample3>[] FindGroups()
    {
        var groups = new List<DepthSample3>[Component.GetSpanWidth()];
        for (int i = 0; i < groups.Length; i++)
            groups[i] = new List<DepthSample3>();
        return groups;
    }
}
