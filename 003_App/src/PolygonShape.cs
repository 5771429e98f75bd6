/*
 * Polygon mask for containment and overlap tests with the Clipper library. Points and bounds are
 * stored scaled by four, while the area comes from the unscaled input. Overlaps compares bounding
 * boxes only; Contains rejects by bounds, then by area, then tests the other shape's points.
 */
using System.Collections.Generic;
using System.Linq;

using ClipperLib;

public sealed class PolygonShape
{
    private List<IntPoint> scaledPoints;

    private List<IntPoint> cachedPoints;

    private IntRect bounds;

    private double area;

    public PolygonShape(List<IntPoint> maskArea)
    {
        this.SetScaledPoints(new List<IntPoint>());
        foreach (var point in maskArea)
        {
            // Example: (10, 3) is stored as (40, 12); the bounds and point tests use these scaled
            // values.
            this.GetScaledPoints().Add(new IntPoint(point.X * 4, point.Y * 4));
        }

        // Area is in the original units; Contains compares two such areas, so the comparison stays
        // consistent.
        this.SetArea(System.Math.Abs(Clipper.Area(maskArea)));
        this.ComputeBounds();
    }

    public List<IntPoint> GetScaledPoints()
    {
        return this.scaledPoints;
    }

    private void SetScaledPoints(List<IntPoint> value)
    {
        this.scaledPoints = value;
        this.SetCachedPoints(null);
    }

    public List<IntPoint> GetCachedPoints()
    {
        if (this.cachedPoints == null)
        {
            // Returns the same list object as the scaled points, not a copy.
            this.cachedPoints = this.GetScaledPoints();
        }

        return this.cachedPoints;
    }

    private void SetCachedPoints(List<IntPoint> value)
    {
        this.cachedPoints = value;
    }

    public IntRect GetBounds()
    {
        return this.bounds;
    }

    private void SetBounds(IntRect value)
    {
        this.bounds = value;
    }

    public double GetArea()
    {
        return this.area;
    }

    private void SetArea(double value)
    {
        this.area = value;
    }

    private void ComputeBounds()
    {
        // With no points the bounds stay at long.MaxValue and long.MinValue, so Overlaps and
        // Contains both return false when either shape is empty.
        var minX = long.MaxValue;
        var minY = long.MaxValue;
        var maxX = long.MinValue;
        var maxY = long.MinValue;
        foreach (var point in this.GetScaledPoints())
        {
            minX = System.Math.Min(point.X, minX);
            minY = System.Math.Min(point.Y, minY);
            maxX = System.Math.Max(point.X, maxX);
            maxY = System.Math.Max(point.Y, maxY);
        }

        this.SetBounds(new IntRect(minX, minY, maxX, maxY));
    }

    private static bool AllPointsInside(List<IntPoint> points, List<IntPoint> polygon)
    {
        // PointInPolygon returns 0 outside, 1 inside and -1 on the boundary, so points lying on an
        // edge count as inside.
        return points.All(it => System.Math.Abs(Clipper.PointInPolygon(it, polygon)) != 0);
    }

    public bool Overlaps(PolygonShape mask)
    {
        // Strict comparisons: boxes that only share an edge, such as right 40 against left 40, do
        // not overlap.
        return this.GetBounds().left < mask.GetBounds().right && this.GetBounds().right > mask.GetBounds().left && this.GetBounds().top < mask.GetBounds().bottom && this.GetBounds().bottom > mask.GetBounds().top;
    }

    public bool Contains(PolygonShape mask)
    {
        var ownBounds = this.GetBounds();
        var maskBounds = mask.GetBounds();

        // bounds contains
        if (!RectContainsRect(ownBounds, maskBounds))
        {
            return false;
        }

        // A polygon with a smaller area cannot hold a larger one, so the point tests are skipped.
        if (this.GetArea() < mask.GetArea())
        {
            return false;
        }

        var maskPoints = mask.GetCachedPoints();
        var polygon = this.GetScaledPoints();
        return AllPointsInside(maskPoints, polygon);
    }

    private static bool RectContainsPoint(IntRect outer, IntPoint point)
    {
        return point.X >= outer.left && point.Y <= outer.bottom && point.X <= outer.right && point.Y >= outer.top;
    }

    private static bool RectContainsRect(IntRect outer, IntRect inner)
    {
        // Checks the inner box's (left, bottom) and (right, top) corners; if both lie in the outer
        // box, the whole box does.
        return RectContainsPoint(outer, new IntPoint(inner.left, inner.bottom)) && RectContainsPoint(outer, new IntPoint(inner.right, inner.top));
    }
}
