/*
 * Draws a map's extent as a rounded rectangle. The map's paths are drawn clipped inside it when it
 * is larger than the marker and details are on or the map is selected or hovered. When hovered or
 * selected, a name label is added, and a marker icon always sits at the upper-left corner. Render
 * also stores the geographic area under the marker, and MouseOver hit-tests against it, so
 * hovering finds nothing until Render has drawn a map with an extent. Brushes and pens are static
 * and built once.
 */
using LorroZo.Core.Geo.Geometry;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static SelectableItem;
using Point = System.Windows.Point;

public sealed class MapDrawingVisual : DrawingVisualComponentAsset
{
    #region Brushes and Pens
    /// <summary>
    /// Shared by every instance; each is frozen in the static constructor, so it cannot change and
    /// can be used from any thread.
    /// </summary>
    private static readonly SolidColorBrush brushFloatingPolygon;
    private static readonly SolidColorBrush brushDrawPolygon;
    private static readonly SolidColorBrush brushDrawPolygonPoint;
    private static readonly ImageBrush brushMarker;
    private static readonly SolidColorBrush brushLabel;
    private static readonly Pen penPolygon;
    private static readonly Pen penDrawRoute;
    private static readonly Pen penDrawPath;
    private static readonly Pen penDrawRace;
    private static readonly Pen penDrawTrack;
    private static readonly Pen penLabel;
    #endregion
    private MapNode mapAsset;
    /// <summary>
    /// Geographic rectangle covering the 24x24 marker, set by Render; null until the first render
    /// with an extent.
    /// </summary>
    GeographicExtent mapAssetHitRegion;
    /// <summary>
    /// Needs Application.Current to hold a Color under "tertiaryColor"; if the lookup finds
    /// nothing, unboxing it fails during type initialization.
    /// </summary>
    static MapDrawingVisual()
    {
        MapDrawingVisual.brushFloatingPolygon = new SolidColorBrush(Colors.Blue);
        MapDrawingVisual.brushFloatingPolygon.Opacity = 0.05;
        MapDrawingVisual.brushFloatingPolygon.Freeze();

        MapDrawingVisual.penDrawPath = MakePen(Brushes.DarkBlue);
        MapDrawingVisual.penDrawRoute = MakePen(Brushes.Gray);
        MapDrawingVisual.penDrawRace = MakePen(new SolidColorBrush(Color.FromArgb(255, 48, 48, 48)), 2);
        MapDrawingVisual.penDrawTrack = MakePen(Brushes.Red);

        MapDrawingVisual.brushDrawPolygon = new SolidColorBrush(Colors.White);
        MapDrawingVisual.brushDrawPolygon.Opacity = 0.85;
        MapDrawingVisual.brushDrawPolygon.Freeze();
        MapDrawingVisual.penPolygon = new Pen(Brushes.DarkGray, 0.5);
        MapDrawingVisual.penPolygon.Freeze();

        MapDrawingVisual.penLabel = new Pen(Brushes.Gray, 1);
        MapDrawingVisual.penLabel.Freeze();

        MapDrawingVisual.brushDrawPolygonPoint = new SolidColorBrush((Color)Application.Current.Resources["tertiaryColor"]) { Opacity = 1 };
        MapDrawingVisual.brushDrawPolygonPoint.Freeze();

        MapDrawingVisual.brushMarker = new ImageBrush(new BitmapImage(new Uri("/LorroZo;component/Graphics/img_map.png", UriKind.Relative)));
        RenderOptions.SetCachingHint(MapDrawingVisual.brushMarker, System.Windows.Media.CachingHint.Cache);
        MapDrawingVisual.brushMarker.Freeze();

        MapDrawingVisual.brushLabel = new SolidColorBrush(Colors.White)
        {
            Opacity = 0.7
        };
        MapDrawingVisual.brushLabel.Freeze();
    }
    public MapDrawingVisual(MapNode mapAsset)
        : base(mapAsset)
    {
        Visibility(true);
        this.mapAsset = mapAsset;
    }

    /// <summary>
    /// Round joins keep sharp polyline corners from spiking out; the pen is frozen before it is
    /// shared.
    /// </summary>
    private static Pen MakePen(Brush brush, double thickness = 1.0)
    {
        var pen = new Pen(brush, thickness)
        {
            LineJoin = PenLineJoin.Round
        };
        pen.Freeze();
        return pen;
    }

    /// <summary>
    /// Opening the context replaces earlier content, so with no extent, or an unprojectable corner,
    /// the visual ends up empty while the hit region keeps its last value.
    /// </summary>
    public override void Render(App.Commands.PanelControl mapPlotter)
    {
        using (var dc = RenderOpen())
        {
            if (mapAsset.Map.Extent != null)
            {
                // The upper-left corner pairs the smallest longitude with the largest latitude,
                // since screen Y grows downward while latitude grows northward.
                Point? ul = mapPlotter.GeoToScreen(mapAsset.Map.Extent.MinLongitude, mapAsset.Map.Extent.MaxLatitude);
                Point? lr = mapPlotter.GeoToScreen(mapAsset.Map.Extent.MaxLongitude, mapAsset.Map.Extent.MinLatitude);
                if (!ul.HasValue || !lr.HasValue)
                    return;
                Rect r = new Rect(ul.Value, lr.Value);
                // The marker is anchored at the rectangle's upper-left corner, sharing that point
                // with the label.
                Rect marker = new Rect(ul.Value, new Size(24, 24));
                // Selected maps get the faint blue fill so what lies beneath shows; all other
                // states get the mostly opaque white.
                dc.DrawRoundedRectangle(State == SelectedState.Selected ? brushFloatingPolygon : brushDrawPolygon, penPolygon, r, 1, 1);
                // Paths need room beyond the marker: a 30x10 rectangle qualifies, a 20x20 one does
                // not.
                if (r.Width > 24 || r.Height > 24)
                {
                    if (mapAsset.RenderDetails || State == SelectedState.Selected || State == SelectedState.MultiSelected || State == SelectedState.MouseOver)
                    {
                        // The clip keeps path segments outside the extent from spilling out; it
                        // must be popped after the loop.
                        dc.PushClip(new RectangleGeometry(r));
                        foreach (var pathObj in mapAsset.Map.Paths)
                        {
                            List<Point> points = new List<Point>();
                            foreach (var pathPoint in pathObj.Path)
                            {
                                // A path point that does not project is left out, as the corners
                                // are checked above.
                                if (mapPlotter.GeoToScreen(pathPoint.GetLongitude(), pathPoint.GetLatitude()) is Point screenPoint)
                                    points.Add(screenPoint);
                            }
                            StreamGeometry geometry = new StreamGeometry();
                            // With no projected points the geometry stays empty and draws nothing.
                            if (points.Count > 0)
                            {
                                using (var sgc = geometry.Open())
                                {
                                    // The figure is open and unfilled, so only the stroke shows;
                                    // PolyLineTo also repeats the first point, adding a
                                    // zero-length segment.
                                    sgc.BeginFigure(points[0], false, false);
                                    sgc.PolyLineTo(points, true, false);
                                }
                            }
                            geometry.Freeze();
                            Pen pen = null;
                            if (pathObj != null)
                            {
                                // Track is red, Major dark blue, Minor gray; any other type gets
                                // the thicker 2-pixel dark gray pen.
                                switch (pathObj.PathType)
                                {
                                    case Views.GpsDepthPath.ePathType.Track:
                                        pen = penDrawTrack;
                                        break;
                                    case Views.GpsDepthPath.ePathType.Major:
                                        pen = penDrawPath;
                                        break;
                                    case Views.GpsDepthPath.ePathType.Minor:
                                        pen = penDrawRoute;
                                        break;
                                    default:
                                        pen = penDrawRace;
                                        break;
                                }
                            }
                            dc.DrawGeometry(null, pen, geometry);
                        }
                        dc.Pop();
                    }
                }
                if (State == SelectedState.MouseOver || State == SelectedState.Selected || State == SelectedState.MultiSelected)
                {
                    var text = new FormattedText(mapAsset.Map.Name, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface(new FontFamily("Corbel"), FontStyles.Normal, FontWeights.DemiBold, FontStretches.Normal), 18, Brushes.Black);
                    // Six pixels of padding on each side of the text plus 24 for the marker, which
                    // is drawn over the label's left end.
                    var width = 6 + text.Width + 6 + 24;
                    var height = 24;
                    dc.DrawRoundedRectangle(brushDrawPolygonPoint, penLabel, new Rect(ul.Value.X, ul.Value.Y, width, height), 1, 1);
                    // Text starts after the marker and is centred vertically, e.g. a text height
                    // of 20 gives an offset of 2.
                    dc.DrawText(text, new Point(ul.Value.X + 6 + 24, ul.Value.Y + (height - text.Height) / 2));
                }
                // Drawn last so the marker sits above the rectangle, paths and label.
                dc.DrawRectangle(brushMarker, null, marker);
                // The hit area runs from the extent's west and north edges to the marker's
                // bottom-right corner converted back to geographic units, with Y taken as latitude
                // and X as longitude.
                mapAssetHitRegion = new GeographicExtent(mapAsset.Map.Extent.MinLongitude, mapPlotter.ScreenToGeo(marker.BottomRight).Value.Y, mapPlotter.ScreenToGeo(marker.BottomRight).Value.X, mapAsset.Map.Extent.MaxLatitude);
                dc.Close();
            }
        }
    }
    public override SelectableItem MouseOver(Point mousPos)
    {
        // The area is geographic, so mousPos must carry longitude in X and latitude in Y, as
        // ScreenToGeo's result does in Render; outside it nothing is hovered.
        if (mapAssetHitRegion != null && mapAssetHitRegion.Contains(new LorroZo.Core.Geo.Geometry.Point(mousPos.Y, mousPos.X)))
        {
            return base.MouseOver(mousPos);
        }
        return null;
    }
}
