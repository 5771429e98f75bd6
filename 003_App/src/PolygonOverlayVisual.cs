/*
 * Draws the visible boundary polygons of a segment adapter as outlines on the plot. Render
 * projects each polygon's shell and holes from longitude and latitude to pixels for the scene's
 * current extent. It builds one frozen StreamGeometry per polygon and strokes each twice: first
 * with a wide, almost transparent pen, then with a thin pen chosen by selection state.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;
using Views;

public sealed class PolygonOverlayVisual : DrawingVisualComponentAsset
{
    protected SegmentViewModelAdapter Source;

    public PolygonOverlayVisual(SegmentViewModelAdapter asset) : base(asset)
    {
        this.Source = asset;
        Visibility(true);
    }

    private List<Geometry> GetGeometry(Size size, Point min, Point max, List<LorroZo.Core.Geo.Geometry.Polygon> polygons)
    {
        List<Point> points;
        List<List<Point>> polygonPoints;
        List<Geometry> geometries = new List<Geometry>();
        foreach (var item in polygons)
        {
             polygonPoints = new List<List<Point>>();
             points = new List<Point>();
             foreach (var point in item.Shell)
             {
                 // Longitude is passed as X and latitude as Y for the pixel projection.
                 points.Add(GeoProjection.ToPixel(size, min, max,
                     new Point(point.Longitude, point.Latitude)));
             }

             // The shell comes first, followed by one ring per hole, all in the same geometry.
             polygonPoints.Add(points);
             foreach (var polyline in item.Holes)
             {
                 points = new List<Point>();
                 foreach (var point in polyline)
                 {
                     points.Add(GeoProjection.ToPixel(size, min, max,
                         new Point(point.Longitude, point.Latitude)));
                 }
                 polygonPoints.Add(points);
             }
             
             // With EvenOdd, a point inside both the shell and a hole counts as outside the
             // polygon.
             var geom = new StreamGeometry { FillRule = FillRule.EvenOdd };

             using (var context = geom.Open())
                 foreach (var item1 in polygonPoints)
                 {
                     // Empty rings are skipped because BeginFigure needs a start point.
                     if (item1.Count > 0)
                     {
                         // Each ring starts filled and closed at its first point; PolyLineTo then
                         // visits every point, the first one included.
                         context.BeginFigure(item1[0], true, true);
                         context.PolyLineTo(item1, true, false);
                     }
                 }
             geom.Freeze();
             geometries.Add(geom);
        }

        return geometries;
    }

    private static Pen gray_pen, blue_pen, aqua_pen;
     /// <summary>
     /// Pens are created once, frozen and shared by every instance: gray at 1 px, red at 2 px, and
     /// gray at 11 px with 1% opacity.
     /// </summary>
     static PolygonOverlayVisual()
    {
        gray_pen = new Pen(Brushes.Gray, 1.0);
        gray_pen.LineJoin = PenLineJoin.Round;
        gray_pen.Freeze();
        blue_pen = new Pen(new SolidColorBrush(Colors.Gray){Opacity = .01}, 11.0);
        blue_pen.LineJoin = PenLineJoin.Round;
        blue_pen.Freeze();
        aqua_pen = new Pen(Brushes.Red, 2.0);
        aqua_pen.LineJoin = PenLineJoin.Round;
        aqua_pen.Freeze();
    }

    public override void Render(App.Commands.PanelControl scene)
    {
        using (DrawingContext dc = RenderOpen())
        {
            Point min, max;
            GeoProjection.GetCorners(scene.CurrentExtent(), out min, out max);

            var geometries = GetGeometry(scene.RenderSize, min, max, Source.VisibleBoundary);

            //  Decide which pen you're going to use.
            foreach (var item in geometries)
            {
                Pen pen = null;
                // Selected and multi-selected overlays use the red pen; any other state uses gray.
                switch (this.State)
                {
                    case SelectableItem.SelectedState.MultiSelected:
                    case SelectableItem.SelectedState.Selected:
                        pen = aqua_pen;
                        break;
                    default:
                        pen = gray_pen;
                        break;
                }

                dc.DrawGeometry(null, blue_pen,item);
               dc.DrawGeometry(null, pen, item);
            }
        }
    }

   
}
