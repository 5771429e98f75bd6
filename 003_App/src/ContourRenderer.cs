/*
 * Turns polylines into a stroked WPF StreamGeometry for a map overlay. Lines are clipped to the
 * overlay extent, projected from longitude and latitude into pixels at the default size, and drawn
 * as open, unfilled figures. The extent outline is drawn after them, and a segment-bounds
 * transform then rescales the result. A second class builds a colored position marker.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ClipperLib;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using Point = System.Windows.Point;

public sealed class PolylineGeometry : GeometryOverlay
{
    public PolylineGeometry(int width, int height, int radius, IEnumerable<PolyLine> polyToPrepare) : base(width, height, radius)
    {
        this.SetGeometry(BuildGeometry(polyToPrepare));
    }
    protected StreamGeometry BuildGeometry(IEnumerable<PolyLine> polyToPrepare)
    {
        // If clipping leaves no lines, null is returned and passed to SetGeometry.
        List<PolyLine> boatToCalculate = PolyLineClipper.ClipToPoints(polyToPrepare, this.GetExtent()?.Points);
        if (boatToCalculate.Count == 0)
        {
            return null;
        }
        StreamGeometry geom = new StreamGeometry();
        using (StreamGeometryContext sgc = geom.Open())
        {
            Point topLeft;
            Point bottomRight;
            // The corners are computed once and used by both the line and outline projections, so
            // both share one pixel frame.
            GeoProjection.GetCorners(this.GetExtent(), out topLeft, out bottomRight);
            // Empty projected lines are skipped because BeginFigure takes element zero as its
            // start point; longitude maps to X and latitude to Y.
            foreach (List<Point> transformedPoints in boatToCalculate.Select(a => a.Select(b => GeoProjection.ToPixel(GeometryOverlay.DefaultSize, topLeft, bottomRight, new Point(b.Longitude, b.Latitude))).ToList()).Where(a => a.Count > 0))
            {
                sgc.BeginFigure(transformedPoints[0], false, false);
                sgc.PolyLineTo(transformedPoints, true, false);
            }
            List<Point> tr;
            if (GetExtent() == null)
            {
                tr = null;
            }
            else
            {
                tr = GetExtent().Points.Select(b => GeoProjection.ToPixel(GeometryOverlay.DefaultSize, topLeft, bottomRight, new Point(b.Longitude, b.Latitude))).ToList();
            }
            {
                List<Point> transformedPoints = tr;
                sgc.BeginFigure(transformedPoints[0], false, false);
                sgc.PolyLineTo(transformedPoints, true, false);
            }
        }
        geom.Transform = GetSegmentBounds().ToTransform();
        return geom;
    }
}

public sealed class ColorOverlay : PoleVisual
{
    /// <summary>
    /// Each marker shares one material and uses size 12.0; only the color varies.
    /// </summary>
    public ColorOverlay(Color color) : base(new PositionMarkerVisual(color, PoleVisual.SharedMaterial, 12.0))
    {
    }
}
