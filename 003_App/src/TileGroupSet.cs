// A plain stand-in for the renderer infrastructure, which no source declares: it holds the column
// values, bottom depths and depth groups the marker overlay is drawn from, and selects no marker
// lines (each list it gives is empty).
using System.Collections.Generic;

internal sealed class TileGroupSet
{
    internal readonly int Band;
    private readonly float[] values;
    private readonly float[] bottomDepths;
    private readonly List<DepthSample3>[] groups;

    internal TileGroupSet(float[] values, float[] bottomDepths, List<DepthSample3>[] groups)
    {
        this.values = values;
        this.bottomDepths = bottomDepths;
        this.groups = groups;
    }

    internal List<DepthSample2> SelectGroups(int rank)
    {
        return new List<DepthSample2>();
    }

    internal List<DepthSample2> SelectBandGroups(int band)
    {
        return new List<DepthSample2>();
    }
}
