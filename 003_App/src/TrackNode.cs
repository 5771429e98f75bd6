/*
 * Builds a tree of snapshots from a DepthTrackNode tree, copying the track, extent, total distance
 * and formatted GPS dates at construction. Child nodes with no formatted dates are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;

public sealed class TrackNode
{
    private readonly GPSDepthTrack _track;
    private readonly List<TrackNode> _windowChildren;
    private readonly GeographicExtent _extent;
    private readonly float _depthScale;
    private readonly SceneObject[] _bands;
    private readonly int _bandCount;

    public TrackNode(DepthTrackNode node)
    {
        _track = node.Track;
        _extent = node.Extent();
        _depthScale = node.TotalDistance();
        _bands = node.GPSDatesFormatted().ToArray();
        // Calls GPSDatesFormatted a second time for the count instead of using the array length.
        _bandCount = node.GPSDatesFormatted().Count;
        // Leaf nodes keep a null child list, so callers must null-check Children().
        if(node.Children() == null)
        {
            return;
        }
        _windowChildren = new List<TrackNode>();
        foreach (DepthTrackNode child in node.Children().Where(candidate => candidate.GPSDatesFormatted().Count > 0))
        {
            // Recurses, so the snapshot tree has the same depth as the source tree.
            Children().Add(new TrackNode(child));
        }
    }

    public GPSDepthTrack Track => _track;

    public List<TrackNode> Children()
    {
        return _windowChildren;
    }

    public GeographicExtent GetExtent()
    {
        return _extent;
    }

    public float GetDepthScale()
    {
        return _depthScale;
    }

    public SceneObject[] GetBands()
    {
        return _bands;
    }

    public int GetBandCount()
    {
        return _bandCount;
    }
}
