/*
 * Tests whether a line touches a rectangular extent, rejecting early when the bounding boxes do
 * not overlap and otherwise clipping the line against the extent's polygon with Clipper.
 */
using System;
using ClipperLib;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.Core.Geo.Operations
{
    public class PolyLineIntersection
    {
        public PolyLineIntersection()
        {
        }

        /// <summary>
        /// Returns whether a PolyLine intersects an extent
        /// </summary>
        public static bool PolyLineIntersectsExtent(PolyLine polyLine, GeographicExtent extent)
        {
            // A null line extent gives null here, which is not false, so the Clipper test still
            // runs.
            var boundsIntersect = polyLine.Extent?.Overlaps(extent);
            if (boundsIntersect is false) return false;
            var clipper = new Clipper();

            // The line is added as an open subject path and the extent as a closed clip polygon;
            // Clipper returns open-path results only in a PolyTree, and any clipped fragment makes
            // Total positive.
            clipper.AddPath(ClipperLibHelpers.PolyLineAsClipperPolygon(polyLine), PolyType.ptSubject, false);
            clipper.AddPath(ClipperLibHelpers.PolygonAsClipperPolygon(extent.ExtentAsPolygon), PolyType.ptClip, true);
            var intersections = new PolyTree();

            clipper.Execute(ClipType.ctIntersection, intersections, PolyFillType.pftEvenOdd);
            return (intersections.Total > 0);
        }
    }
}
