/*
 * Stores a chain of cubic Bezier segments as one flat list of control points, laid out anchor,
 * handle, handle, anchor, and so on. Segment k reads indices 3k to 3k + 3, and each segment shares
 * its end anchor with the next one. The list is filled either directly by SetControlPoints or from
 * a polyline by ComputeSmoothControlPoints, which SimplifyAndFit calls after thinning its input.
 * SampleCurve and SampleControlPoints turn the segments back into points at ten fixed steps per
 * segment, while Tessellate subdivides adaptively. The static helpers evaluate positions and
 * tangents through the polynomial form of one segment.
 */
using System;
using System.Collections.Generic;
using System.Windows;

internal sealed class BezierPath {
    #region Internals

    /// <summary>
    /// With n anchors built by ComputeSmoothControlPoints this holds 3n - 2 points, e.g. 3 anchors
    /// give 7 points and 2 segments.
    /// </summary>
    private readonly List<Point> _points;
    /// <summary>
    /// Whole segments, (count - 1) / 3 by integer division; only SetControlPoints and
    /// ComputeSmoothControlPoints refresh it, and SampleCurve and Tessellate loop on it.
    /// </summary>
    private int _sCurves;

    #endregion

    #region Constructor

    public BezierPath() {
        _points = new List<Point>();
    }

    #endregion

    #region Creation

    /// <summary>
    /// A count that isn't 3k + 1 leaves trailing points outside every segment, e.g. 6 points give 1
    /// segment and points 4 and 5 go unused.
    /// </summary>
    public void SetControlPoints(List<Point> points) {
        _points.Clear();
        _points.AddRange(points);
        _sCurves = (_points.Count - 1) / 3;
    }

    /// <summary>
    /// Returns the internal list itself, so a caller's edits change the path while the stored
    /// segment count stays as it was.
    /// </summary>
    public List<Point> GetControlPoints() {
        return _points;
    }

    /// <summary>
    /// Builds the control layout for a curve through every given point: first and last points get
    /// one handle, inner points get two. Fewer than 2 points leave the path empty with no
    /// segments.
    /// </summary>
    public void ComputeSmoothControlPoints(List<Point> points, double tension) {
        _points.Clear();
        if (points.Count < 2) {
            _sCurves = 0;
            return;
        }

        // Every anchor is kept and its handles come from its neighbours; tension scales every
        // handle, and 0 puts each handle on its anchor.
        for (int i = 0; i < points.Count; i++) {
            // The first handle lies on the chord to the next anchor at the tension fraction, e.g.
            // (0,0) to (10,0) with tension 0.25 gives (2.5,0).
            if (i == 0) {
                Point p0 = points[i];
                Vector v = points[i + 1] - p0;
                Point p1 = p0 + v * tension;
                _points.Add(p0);
                _points.Add(p1);
            }
            else if (i == points.Count - 1) {
                Point p2 = points[i - 1];
                Point p3 = points[i];

                Vector v = p3 - p2;

                Point p1 = p3 - v * tension;

                _points.Add(p1);
                _points.Add(p3);
            }
            else {
                Point p0 = points[i - 1];
                Point p1 = points[i];
                Point p2 = points[i + 1];

                // Inner handles lie on a line through the anchor parallel to the chord from the
                // previous to the next anchor, so the curve passes the anchor without a kink; each
                // handle's length is tension times the adjacent chord. Example: (0,0), (10,0),
                // (20,0) with tension 0.5 give handles (5,0) and (15,0).
                Vector d = p2 - p0;
                d.Normalize();
                Point d0 = p1 - d * tension * (p1 - p0).Length;
                Point d1 = p1 + d * tension * (p2 - p1).Length;

                _points.Add(d0);
                _points.Add(p1);
                _points.Add(d1);
            }
        }
        // Two points for each end anchor plus three per inner anchor, so n anchors always give n -
        // 1 segments.
        _sCurves = (_points.Count - 1) / 3;
    }

    /// <summary>
    /// Create a smooth line which will align control points with line points
    /// </summary>
    public void ComputeSplitControlPoints(List<Point> points, double tension, out List<Point> d0, out List<Point> d1) {
        // Computes the same handles as ComputeSmoothControlPoints but leaves the stored path
        // untouched: d0[k] is the handle leaving anchor k and d1[k] the handle entering anchor k +
        // 1, so n anchors give n - 1 entries in each list.
        d0 = new List<Point>();
        d1 = new List<Point>();
        if (points.Count < 2) {
            return;
        }

        for (int i = 0; i < points.Count; i++) {
            Point result;
            if (i == 0) {
                Point p0 = points[i];
                Vector v = points[i + 1] - p0;
                Point p1 = p0 + v * tension;
                result = p1;
                d0.Add(result);
            }
            else if (i == points.Count - 1) {
                Point p2 = points[i - 1];
                Point p3 = points[i];

                Vector v = p3 - p2;

                Point p1 = p3 - v * tension;

                result = p1;
                d1.Add(result);
            }
            else {
                Point p0 = points[i - 1];
                Point p1 = points[i];
                Point p2 = points[i + 1];

                Vector d = p2 - p0;
                d.Normalize();
                Point d0Pt = p1 - d * tension * (p1 - p0).Length;
                Point d1Pt = p1 + d * tension * (p2 - p1).Length;

                // An inner anchor's backward handle ends the previous segment and its forward
                // handle starts the next, hence the crossed lists.
                d1.Add(d0Pt);
                d0.Add(d1Pt);
            }
        }
    }

    /// <summary>
    /// Fewer than 2 points leave the stored path as it was. Both thresholds are compared with
    /// squared distances, so a minimum spacing of 3 units needs a value of 9.
    /// </summary>
    public void SimplifyAndFit(List<Point> points, double minDistanceBetweenDoublePoints, double minDistanceBetweenPoints, double tension) {
        if (points.Count < 2) {
            return;
        }
        Stack<Point> pointsList = new Stack<Point>();
        // The first point is always kept; prevPoint trails the loop by one, so the last input
        // point is never pushed inside the loop.
        pointsList.Push(points[0]);
        Point prevPoint = points[1];
        int i = 2;

        for (i = 2; i < points.Count; i++) {
            // A point is kept only when the point after it is farther than the first threshold
            // from it and the second threshold from the last kept point.
            double lengthSqrd = (prevPoint - points[i]).LengthSquared;
            if (lengthSqrd > minDistanceBetweenDoublePoints) //just remove double points
            {
                double length = (pointsList.Peek() - points[i]).LengthSquared;
                if (length > minDistanceBetweenPoints) //Only add points that are not too close too each other
                {
                    pointsList.Push(prevPoint);  //just remove too close points
                }
            }
            prevPoint = points[i];
        }

        //lastpoint may not be respected. add it to the queue manualy and correct second-last point.

        //do not remove start and end point
        if (pointsList.Count < 2) {
            pointsList.Push(prevPoint);
            // Reached when only the first point survived, which includes exactly 2 inputs. A list
            // built from a Stack enumerates top to bottom, so here and below the anchors run from
            // the last input point back to the first.
            ComputeSmoothControlPoints(new List<Point>(pointsList), tension);
            return;
        }
        Point lastPoint = pointsList.Pop();
        // At least two points are on the stack here, so this Peek finds the second-last kept
        // point.
        Point secondLastPoint = pointsList.Peek();

        // Example: second-last kept (0,0), last kept (10,0), end (12,0) give direction (-1,0),
        // lenNew 2 and lenOrig 10, so the last kept point moves 4 units to (6,0), leaving gaps of
        // 6 and 6.
        Vector lastSegment = secondLastPoint - prevPoint;
        lastSegment.Normalize();

        double lenNew = (prevPoint - lastPoint).Length;
        double lenOrig = (lastPoint - secondLastPoint).Length;

        lastPoint += lastSegment * ((lenOrig - lenNew) / 2);

        pointsList.Push(lastPoint);
        pointsList.Push(prevPoint);
        ComputeSmoothControlPoints(new List<Point>(pointsList), tension);
    }

    #endregion

    #region point calculation

    /// <summary>
    /// If any of the four indices falls outside the list, the list indexer throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public Point GetSegmentPoint(int bezierIndex, double t) {
        int i = bezierIndex * 3;
        var p0 = _points[i];
        var p1 = _points[i + 1];
        var p2 = _points[i + 2];
        var p3 = _points[i + 3];

        return EvaluateCubicBezier(t, p0, p1, p2, p3);
    }

    /// <summary>
    /// Gives back all connecting point between the ControlPoints.
    /// This is not a pure Bezier Point conversion./
    /// </summary>
    public List<Point> SampleCurve() {
        List<Point> newPoints = new List<Point>();

        // The start of the first segment is added once, then t = 0.1 to 1.0 of every segment; each
        // t = 1 point is the next start, so 2 segments give 21 points.
        for (int i = 0; i < _sCurves; i++) {
            if (i == 0) {
                newPoints.Add(GetSegmentPoint(i, 0));
            }

            for (int j = 1; j <= 10; j++) {
                double t = j / 10.0;
                newPoints.Add(GetSegmentPoint(i, t));
            }
        }
        return newPoints;
    }

    public List<Point> SampleControlPoints() {
        List<Point> newPoints = new List<Point>();
        // Same output as SampleCurve but bounded by the list length instead of the stored segment
        // count, e.g. 7 points give starts 0 and 3.
        for (int CurveIndex = 0; CurveIndex < _points.Count - 3; CurveIndex += 3) {
            Point p0 = _points[CurveIndex];
            Point p1 = _points[CurveIndex + 1];
            Point p2 = _points[CurveIndex + 2];
            Point p3 = _points[CurveIndex + 3];

            if (CurveIndex == 0) {
                newPoints.Add(EvaluateCubicBezier(0.0, p0, p1, p2, p3));
            }
            for (int i = 1; i <= 10; i++) {
                double t = (double)i / 10;
                Point point = EvaluateCubicBezier(t, p0, p1, p2, p3);
                newPoints.Add(point);
            }
        }
        return newPoints;
    }

    public List<Point> Tessellate() {
        List<Point> spts1 = new List<Point>();
        for (int i = 0; i < _sCurves; i++) {
            List<Point> segmentPoints = BezierToLinesPointsAlternate(i);
            // A later segment's first point equals the previous segment's last point, so it is
            // dropped.
            if (i != 0) {
                segmentPoints.RemoveAt(0);
            }
            spts1.AddRange(segmentPoints);
        }
        return spts1;
    }

    private List<Point> BezierToLinesPointsAlternate(int bezierIndex) {
        List<Point> sPts2 = new List<Point>();
        Point pt0 = GetSegmentPoint(bezierIndex, 0);
        Point pt1 = GetSegmentPoint(bezierIndex, 1);
        sPts2.Add(pt0);
        sPts2.Add(pt1);
        // Points are inserted between the two seeded end points, starting at index 1.
        BezierToLinesPointsAlternate(bezierIndex, 0.0, 1, sPts2, 1);

        return sPts2;
    }

    /// <summary>
    /// This method convert a given Bezier into a number of points.
    /// </summary>
    private int BezierToLinesPointsAlternate(int bezierIndex, double t0, double t1, List<Point> sPts2, int index) {
        // Returns how many points it inserted from index on, so the caller can shift its next
        // insert position; a span whose ends lie within 0.1 units is never split.
        int ret = 0;

        Point pt0 = GetSegmentPoint(bezierIndex, t0);
        Point pt1 = GetSegmentPoint(bezierIndex, t1);
        if ((pt0 - pt1).LengthSquared < 0.01f) {
            return 0;
        }

        double t = (t0 + t1) / 2.0;
        Point ptc = GetSegmentPoint(bezierIndex, t);

        Vector vL = pt0 - ptc;
        vL.Normalize();
        Vector vR = pt1 - ptc;
        vR.Normalize();

        // Vector.Multiply of two vectors is their dot product, here the cosine of the angle at the
        // midpoint; above -0.99 the span still bends. The top span t = 0 to 1 always splits, so a
        // straight segment still yields start, middle and end.
        if (Vector.Multiply(vL, vR) > -0.99f ||
            Math.Abs(t - 0.5) < 0.0001f) {
            //Remember the points comprising the curve are not evenly spaced
            ret += BezierToLinesPointsAlternate(bezierIndex, t0, t, sPts2, index);
            // The midpoint goes after the left half's inserts and before the right half's, keeping
            // the list ordered by t.
            sPts2.Insert(index + ret, ptc);
            ret++;

            ret += BezierToLinesPointsAlternate(bezierIndex, t, t1, sPts2, index + ret);
            return ret;
        }
        return 0;
    }

    #endregion

    #region Static

    /// <summary>
    /// Converts the four control points of a cubic Bezier into the coefficients of its polynomial form.
    /// </summary>
    public static Vector[] ToPolynomialCoefficients(Point p0, Point p1, Point p2, Point p3) {
        // Coefficients of a*t^3 + b*t^2 + c*t + d in that order; (0,0), (1,0), (2,0), (3,0) give a
        // = b = 0, c = (3,0), d = (0,0), so the point is (3t, 0).
        return new Vector[] {
            new Vector(p3.X - 3 * p2.X + 3 * p1.X - p0.X,//param1
                       p3.Y - 3 * p2.Y + 3 * p1.Y - p0.Y) ,
            new Vector(3 * p2.X - 6 * p1.X + 3 * p0.X, //param2
                       3 * p2.Y - 6 * p1.Y + 3 * p0.Y),
            new Vector(3 * p1.X - 3 * p0.X,  //param3
                       3 * p1.Y - 3 * p0.Y) ,
            new Vector(p0.X, p0.Y)//param4
                           };
    }

    public static Point EvaluateCubicBezier(double t, Point p0, Point p1, Point p2, Point p3) {
        Vector[] p = ToPolynomialCoefficients(p0, p1, p2, p3);
        return EvaluateCubicBezier(t, p);
    }

    /// <summary>
    /// Expects the array order of ToPolynomialCoefficients; t isn't clamped, so values outside 0 to
    /// 1 extrapolate.
    /// </summary>
    public static Point EvaluateCubicBezier(double t, Vector[] p) {
        double t2 = t * t;
        double t3 = t2 * t;
        double x = p[0].X * t3 + p[1].X * t2 + p[2].X * t + p[3].X;
        double y = p[0].Y * t3 + p[1].Y * t2 + p[2].Y * t + p[3].Y;
        return new Point(x, y);
    }

    public static Vector EvaluateCubicBezierTangent(double t, Point p0, Point p1, Point p2, Point p3) {
        Vector[] p = ToPolynomialCoefficients(p0, p1, p2, p3);
        return EvaluateCubicBezierTangent(t, p);
    }

    public static Vector EvaluateCubicBezierTangent(double t, Vector[] p) {
        double t22 = t * t;
        // The derivative 3a*t^2 + 2b*t + c, not normalized; for the straight example above it is
        // (3,0) at every t.
        double x = 3.0 * p[0].X * t22 + 2.0 * p[1].X * t + p[2].X;
        double y = 3.0 * p[0].Y * t22 + 2.0 * p[1].Y * t + p[2].Y;
        return new Vector(x, y);
    }

    #endregion
}
