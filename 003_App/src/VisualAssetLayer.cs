using System.Linq;
using System.Windows;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;
using Point = System.Windows.Point;

/// <summary>
/// One map asset drawn into an image of a given extent and size, off the map. A mosaic segment is
/// drawn as the ground its visible swaths cover, in the strongest colour of its mosaic's palette at
/// the segment's opacity; other assets draw nothing.
/// </summary>
public sealed class VisualAssetLayer : DrawingVisual
{
    private readonly bool _visible;

    public VisualAssetLayer(SelectableItem visualAsset, bool visible)
    {
        VisualAsset = visualAsset;
        _visible = visible;
    }

    public SelectableItem VisualAsset { get; }

    /// <summary>
    /// Without fill only the swath outlines are drawn; high quality draws them anti-aliased.
    /// </summary>
    public void DrawVisual(DrawingContext context, GeographicExtent extent, Size size, bool fill, bool highQuality)
    {
        var segment = VisualAsset as SegmentViewModelAdapter;
        if (!_visible || segment == null || !segment.Visible || segment.Palette == null)
        {
            return;
        }
        RenderOptions.SetEdgeMode(this, highQuality ? EdgeMode.Unspecified : EdgeMode.Aliased);
        var colour = segment.Palette[segment.Palette.Count - 1];
        var brush = fill ? new SolidColorBrush(colour) { Opacity = segment.Opacity } : null;
        var pen = fill ? null : new Pen(new SolidColorBrush(colour), 1);
        foreach (var polygon in segment.VisibleBoundary)
        {
            var points = polygon.Shell.Select(p => new Point((p.Longitude - extent.MinLongitude) / extent.Width * size.Width,
                (extent.MaxLatitude - p.Latitude) / extent.Height * size.Height)).ToList();
            if (points.Count < 3)
            {
                continue;
            }
            var figure = new PathFigure(points[0], points.Skip(1).Select(p => new LineSegment(p, true)), true);
            context.DrawGeometry(brush, pen, new PathGeometry(new[] { figure }));
        }
    }
}
