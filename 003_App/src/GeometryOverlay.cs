/*
 * Base for map tiles that carry a StreamGeometry: subclasses store it with SetGeometry and callers
 * read it with GetGeometry. GetSegmentBounds returns the one MapLayerOwner built in the
 * constructor.
 */
using System.Windows;
using System.Windows.Media;

public abstract class GeometryOverlay : MapTile4
{
    private StreamGeometry _tileGeometry;
    private readonly MapLayerOwner _tileOffsets;
    public static System.Windows.Size DefaultSize = new System.Windows.Size(256, 256);

    protected GeometryOverlay(int t, int x, int y) : base(t, x, y)
    {
        _tileOffsets = new MapLayerOwner(new Point(128, 128), new Point(0, 0));
    }
    
    
    public StreamGeometry GetGeometry() => _tileGeometry;

    protected void SetGeometry(StreamGeometry tileGeometry)
    {
        _tileGeometry = tileGeometry;
    }

    public MapLayerOwner GetSegmentBounds()
    {
        return _tileOffsets;
    }
}
