/*
 * Draws a polyline's nodes as red squares on a bitmap once the view is zoomed in far enough, and
 * hit-tests the cursor against the polyline's latitude/longitude node grid. Render stores the map
 * extent, pixel size and a metres-per-pixel scale; MouseOver uses that scale to size its search
 * box, so it depends on an earlier Render. When zoomed out or with no extent, the visual is
 * cleared.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;

public sealed class PolyLineNodeVisual : DrawingVisualComponentAsset
{
    static readonly Pen GridSquarePen;

    private WriteableBitmap _bitmap;
    readonly PolyLineAsset2 _polyline;
    private int _pixelWidth;
    private int _pixelHeight;
    private GeographicExtent _mapExtent;
    /// <summary>
    /// Ground metres covered by one screen pixel, set by Render; until then it is zero and
    /// MouseOver's search box shrinks to the cursor point.
    /// </summary>
    private double _scientificMetresPerPixelPrecise;

    static PolyLineNodeVisual()
    {
        GridSquarePen = new System.Windows.Media.Pen(Brushes.DarkGray, 1);
        GridSquarePen.Freeze();
    }

    public PolyLineNodeVisual(PolyLineAsset2 polyline) : base(polyline)
    {
        _polyline = polyline;
        Visibility(true);
    }

    public override SelectableItem MouseOver(System.Windows.Point mapPoint)
    {
        var latlong = new LorroZo.Core.Geo.Geometry.Point(mapPoint.Y, mapPoint.X);
        // The search radius is four pixels, expressed in metres.
        var digdist = _scientificMetresPerPixelPrecise * 4;
        // The corners lie digdist metres either side of the cursor; the checks below take latitude
        // from min to max and longitude from max to min.
        var max = new LorroZo.Core.Geo.Geometry.Point(DistanceCalculations.latitude_at_distance_from_origin_metres(latlong, -digdist), DistanceCalculations.longitude_at_distance_from_origin_metres(latlong, -digdist));
        var min = new LorroZo.Core.Geo.Geometry.Point(DistanceCalculations.latitude_at_distance_from_origin_metres(latlong, digdist), DistanceCalculations.longitude_at_distance_from_origin_metres(latlong, digdist));
        // Takes the first row key, in the grid's key order, that falls inside the latitude band;
        // -1 stands for no row found.
        var upperLatKey = _polyline.PolyLineNodeGrid.Grid.Keys.Where(l => l >= min.Latitude && l <= max.Latitude).DefaultIfEmpty(-1).First();
        if (upperLatKey != -1)
        {
            // Walks the rows from that key until a key passes the top of the band; the first row
            // with a longitude key inside the band gives the hit node.
            for (var i = _polyline.PolyLineNodeGrid.Grid.IndexOfKey(upperLatKey); i < _polyline.PolyLineNodeGrid.Grid.Count; i++)
            {
                if (_polyline.PolyLineNodeGrid.Grid.Keys[i] > max.Latitude)
                    break;
                var upperLongKey = _polyline.PolyLineNodeGrid.Grid[_polyline.PolyLineNodeGrid.Grid.Keys[i]].Keys.Where(l => l >= max.Longitude && l <= min.Longitude).DefaultIfEmpty(-1).First();
                if (upperLongKey != -1)
                {
                    var pl = _polyline.PolyLineNodeGrid.Grid[_polyline.PolyLineNodeGrid.Grid.Keys[i]][upperLongKey];
                    // The hit node is handed to the asset collection, and its result is returned
                    // as the item under the mouse.
                    return _polyline.AssetCollection.SetMouseOverPoint(_polyline, pl);
                }
            }
        }
        return null;
    }

    public override void Render(App.Commands.PanelControl args)
    {
        VisualBitmapScalingMode = BitmapScalingMode.LowQuality;

        if (args.CurrentExtent() != null && _polyline.Extent != null)
        {
            // Nodes are drawn only when more than 250 pixels span each unit of extent width; for
            // example, 800 pixels over a width of 2 gives 400 and draws, while a width of 4 gives
            // 200 and clears.
            if (args.RenderSize.Width / args.CurrentExtent().Width > 250)
            {
                _mapExtent = args.CurrentExtent();
                _pixelWidth = (int)Math.Ceiling(args.RenderSize.Width);
                _pixelHeight = (int)Math.Ceiling(args.RenderSize.Height);

                // Distances are measured from the polyline's corner (max latitude, min longitude)
                // to the view's left and right edges; their difference divided by the pixel width
                // gives metres per pixel.
                var screenExtents = new LorroZo.Core.Geo.Geometry.Point(_polyline.Extent.MaxLatitude, _polyline.Extent.MinLongitude);
                var mapX = DistanceCalculations.distance_from_origin_x_metres(screenExtents, args.CurrentExtent().MinLongitude);
                var mapxRight = DistanceCalculations.distance_from_origin_x_metres(screenExtents, args.CurrentExtent().MaxLongitude);
                _scientificMetresPerPixelPrecise = (mapxRight - mapX) / _pixelWidth;
                // The bitmap is reused between renders and reallocated only when the pixel size
                // changes.
                if (_bitmap == null || _bitmap.PixelWidth != _pixelWidth || _bitmap.PixelHeight != _pixelHeight)
                {
                    _bitmap = new WriteableBitmap(_pixelWidth, _pixelHeight, 96, 96, PixelFormats.Pbgra32, null);
                }
                using (var context = _bitmap.GetBitmapContext())
                {
                    context.Clear();
                    foreach (var p in _polyline.PolyLineNodeGrid.Where(WithinExtent))
                    {
                        // Linear map from the extent to pixels, with y flipped because pixel rows
                        // grow downward; for example, a node at mid-latitude in a 600-pixel view
                        // lands at y = 300.
                        var x = (int)Math.Round((p.Longitude - _mapExtent.MinLongitude) / _mapExtent.Width * _pixelWidth);
                        var y = (int)Math.Round(_pixelHeight - ((p.Latitude - _mapExtent.MinLatitude) / _mapExtent.Height * _pixelHeight));

                        // Each node becomes a square reaching 4 pixels to each side of its
                        // position.
                        _bitmap.FillRectangle(x - 4, y - 4, x + 4, y + 4, Colors.Red);
                    }
                }
                using (var drawingContext = RenderOpen())
                {
                    drawingContext.DrawImage(_bitmap, new Rect(0, 0, _pixelWidth, _pixelHeight));
                }
                return;
            }
        }

        // Opening and closing the context with nothing drawn clears the previous drawing.
        RenderOpen().Close();
    }

    private bool WithinExtent(LorroZo.Core.Geo.Geometry.Point p)
    {
        // Relies on _mapExtent having been set earlier in the same Render.
        return _mapExtent.Contains(p);
    }
}
