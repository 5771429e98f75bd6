using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Core;
using LorroZo.Core.Geo.Geometry;
using LorroZo.ViewModels.Mosaic;
using Point = System.Windows.Point;

/// <summary>
/// One map asset drawn into an image of a given extent and size, off the map. A mosaic segment is
/// drawn from its track's sonar samples, as the mosaic renderer draws it: each run of records in
/// the visible window is laid into the swath it covers on its side, cut to the range drawn on that
/// side, through the mosaic's palette at the segment's opacity. Other assets draw nothing.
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
        if (!fill)
        {
            var pen = new Pen(new SolidColorBrush(segment.Palette[segment.Palette.Count - 1]), 1);
            foreach (var polygon in segment.VisibleBoundary)
            {
                var outline = ToFigure(polygon.Shell, extent, size);
                if (outline != null)
                {
                    context.DrawGeometry(null, pen, outline);
                }
            }
            return;
        }

        var view = segment.MosaicSegmentViewModel;
        var mosaic = view.SidescanMosaicViewModel;
        var track = mosaic.TrackDetails[view.SidescanSegment.Track];
        var geometry = mosaic.GetTrackGeometry(view.SidescanSegment.Track);
        var blocks = new Dictionary<SonarSample, byte[]>();
        context.PushOpacity(segment.Opacity);
        foreach (var swath in track.GetMosaic().GetSegments().Where(s => s.EndTime > view.VisibleStartTimeMS && s.StartTime < view.VisibleEndTimeMS))
        {
            DrawSwath(context, swath, view, geometry, track.GetDataSet().FullFilename, blocks, segment.Palette, extent, size);
        }
        context.Pop();
    }

    /// <summary>
    /// Lays the records of the swath's run between the near and far range of its side into the
    /// ground they cover: along the track from the first record to the last, across it from the
    /// near bin to the far one.
    /// </summary>
    private static void DrawSwath(DrawingContext context, ShipTrackSegment swath, MosaicSegmentViewModel view, TrackInterpolator geometry,
        string logPath, Dictionary<SonarSample, byte[]> blocks, List<Color> palette, GeographicExtent extent, Size size)
    {
        var sample = swath.GetOwner();
        var range = swath.PortStarboard == ePortStarboard.Port ? view.RangePort : view.RangeStarboard;
        double near = Math.Max(sample.MinRange, range.lower_limit);
        double far = Math.Min(sample.MaxRange, range.upper_limit);
        int start = Math.Max(swath.StartTime, view.VisibleStartTimeMS);
        int end = Math.Min(swath.EndTime, view.VisibleEndTimeMS);
        int first = (int)sample.GetRangePosition(start);
        int last = Math.Min(sample.RecordCount, (int)Math.Ceiling(sample.GetRangePosition(end)));
        double binsPerMetre = sample.MinWidth / (sample.MaxRange - sample.MinRange);
        int nearBin = (int)((near - sample.MinRange) * binsPerMetre);
        int farBin = Math.Min(sample.MinWidth, (int)Math.Ceiling((far - sample.MinRange) * binsPerMetre));
        if (far <= near || last <= first || farBin <= nearBin)
        {
            return;
        }

        byte[] block;
        if (!blocks.TryGetValue(sample, out block))
        {
            var reader = FileLocator.OpenReader(sample.FileName, logPath);
            block = reader?.ReadBlock(sample, sample.MinWidth, sample.RecordCount);
            blocks[sample] = block;
        }
        if (block == null)
        {
            return;
        }

        int width = farBin - nearBin;
        int height = last - first;
        var pixels = new int[width * height];
        for (int row = 0; row < height; row++)
        {
            for (int bin = 0; bin < width; bin++)
            {
                var colour = palette[block[(first + row) * sample.MinWidth + nearBin + bin]];
                pixels[row * width + bin] = colour.A << 24 | colour.R << 16 | colour.G << 8 | colour.B;
            }
        }
        var image = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, pixels, width * 4);

        // The corners run near start, near end, far end, far start.
        ShipTrackSegment quad = swath.PortStarboard == ePortStarboard.Port
            ? (ShipTrackSegment)new PortSwathGeometry(sample, start, end, geometry, false, 0, swath.Bearing, near, far)
            : new StarboardSwathGeometry(sample, start, end, geometry, false, 0, swath.Bearing, near, far);
        var outline = ToFigure(quad.GetPoints(), extent, size);
        if (outline == null)
        {
            return;
        }
        var corners = outline.Figures[0];
        var nearStart = corners.StartPoint;
        var nearEnd = ((LineSegment)corners.Segments[0]).Point;
        var farStart = ((LineSegment)corners.Segments[2]).Point;
        context.PushClip(outline);
        context.PushTransform(new MatrixTransform((farStart.X - nearStart.X) / width, (farStart.Y - nearStart.Y) / width,
            (nearEnd.X - nearStart.X) / height, (nearEnd.Y - nearStart.Y) / height, nearStart.X, nearStart.Y));
        context.DrawImage(image, new Rect(0, 0, width, height));
        context.Pop();
        context.Pop();
    }

    /// <summary>
    /// The outline in pixels of the image; null with fewer than three corners.
    /// </summary>
    private static PathGeometry ToFigure(IEnumerable<LorroZo.Core.Geo.Geometry.Point> shell, GeographicExtent extent, Size size)
    {
        var points = shell.Select(p => new Point((p.Longitude - extent.MinLongitude) / extent.Width * size.Width,
            (extent.MaxLatitude - p.Latitude) / extent.Height * size.Height)).ToList();
        if (points.Count < 3)
        {
            return null;
        }
        return new PathGeometry(new[] { new PathFigure(points[0], points.Skip(1).Select(p => new LineSegment(p, true)), true) });
    }
}
