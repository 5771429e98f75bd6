using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Utils;

namespace LorroZo.Core.Geo.Operations
{
    using LorroZo.Core.Geo.Geometry;


    /// <summary>
    /// Uses the Ramer-Douglas-Peucker algorithm to simplify a PolyLine
    /// https://en.wikipedia.org/wiki/Ramer%E2%80%93Douglas%E2%80%93Peucker_algorithm
    /// </summary>
    public class PolyLineSimplification
    {
        public PolyLineSimplification()
        {
        }

        public static PolyLine SimplifyPolyLine(PolyLine polyLine, double tolerance_m)
        {
            // Empty input returns an empty line, avoiding use of a missing extent.
            if (!polyLine.Any()) return new PolyLine(new List<Point>());
            var original = new List<Point>(polyLine);
            // Width is taken at the centre latitude, height along the western edge.
            var width_m_next = DistanceCalculations.distance_point_to_point_metres(polyLine.Extent.Center.Latitude,
                polyLine.Extent.MinLongitude, polyLine.Extent.Center.Latitude, polyLine.Extent.MaxLongitude);
            var height_m_next = DistanceCalculations.distance_point_to_point_metres(polyLine.Extent.MaxLatitude,
                polyLine.Extent.MinLongitude, polyLine.Extent.MinLatitude, polyLine.Extent.MinLongitude);
            // get NW corner, scalar base point
            var sw_m_corner = new Point(polyLine.Extent.MaxLatitude, polyLine.Extent.MinLongitude);

            // Multiplies the degrees of LatLonToDoublePoint by the extent's metres per degree so
            // the tolerance can be compared in metres.
            DoublePoint scalarConversion(DoublePoint d)
            {
                var x_scaleFactor = polyLine.Extent.Width > 0 ? width_m_next / polyLine.Extent.Width : 0;
                var y_scaleFactor = polyLine.Extent.Height > 0 ? height_m_next / polyLine.Extent.Height : 0;
                var newX = d.X * x_scaleFactor;
                var newY = d.Y * y_scaleFactor;
                var p = new DoublePoint(newX, newY);
                return p;
            }

            var pointConversion = original.Select(LocationUtils.LatLonToDoublePoint);
            var pointConversions = pointConversion.Select(scalarConversion);
            var pointsConverted = pointConversions.ToList();
            var simplifyIndices = pointsIndicesToKeep(pointsConverted, tolerance_m);
            // Indices refer to the original list, so kept points are the same instances, not new
            // coordinates.
            var geographicPoints = simplifyIndices.Select(index => original[index]).ToList();
            return new PolyLine(geographicPoints);
        }

        private static double scalarFunction(double oldScale, double newScale, double p)
        {
            return oldScale / newScale * p;
        }


        public static Polygon SimplifyPolygon(Polygon sourcePolygon, double tolerance_m)
        {
            // Holes are simplified with the same tolerance; the Polygon constructor reapplies ring
            // orientation.
            return new Polygon(SimplifyPolyLine(sourcePolygon.Shell, tolerance_m), sourcePolygon.Holes.Select(p =>
                SimplifyPolyLine(p, tolerance_m)).ToList());
        }


        /// <summary>
        /// Returns points to keep based on Ramer-Douglas-Peucker ● 1972
        /// </summary>
        static List<int> pointsIndicesToKeep(List<DoublePoint> listOfPoints, double tolerance)
        {
            //check for simple cases
            if ((listOfPoints == null) || (listOfPoints.Count < 10))
            {
                // Fewer than 10 points are kept unchanged. A null list throws here, since Count is
                // read on it.
                return Enumerable.Range(0, listOfPoints.Count).ToList();
            }

            var iFirst = 0;
            var iLast = listOfPoints.Count - 1;

            //always have first and last points
            var indicesToKeep = new List<int> { iFirst, iLast };

            //check for single line case ... first and last points are the same
            while ((iLast > iFirst) && (MathUtils.within_epsilon(listOfPoints[iFirst].X, listOfPoints[iLast].X, 1e-9))
            && (MathUtils.within_epsilon(listOfPoints[iFirst].Y, listOfPoints[iLast].Y, 1e-9)))
            {
                // Steps back past trailing points equal to the first, so a closed ring is not
                // reduced against a zero-length baseline; it stops at the first point when all
                // points are equal.
                iLast--;
                //means first and last are the same .. we're on a closed loop so don't take the last point
            }
            // The last point that differs from the first ends the baseline, so it is kept too.
            if (!indicesToKeep.Contains(iLast)) indicesToKeep.Add(iLast);

            //the bulk of the algorithm ... call the recursive sub-routine
            douglasPeuckerReduction(listOfPoints, iFirst, iLast,
                tolerance, ref indicesToKeep);

            // Recursion adds indices out of order; sorting restores path order.
            indicesToKeep.Sort();

            return indicesToKeep;
        }

        /// <summary>
        /// The recursive process
        /// </summary>
        static void douglasPeuckerReduction(List<DoublePoint> listOfPoints, int firstPoint,
                                int lastPoint, double tolerance, ref List<int> pointIndexsToKeep)
        {
            double maxDistance = 0;
            var indexFarthest = 0;

            if (lastPoint - firstPoint > 1)
            {
                // The first index is scanned but its distance to the baseline is zero, so it never
                // wins over a positive distance.
                for (int index = firstPoint; index < lastPoint; index++)
                {
                    var distance = PerpendicularDistance
                        (listOfPoints[firstPoint], listOfPoints[lastPoint], listOfPoints[index]);
                    if (distance > maxDistance)
                    {
                        maxDistance = distance;
                        indexFarthest = index;
                    }
                }

                // Splits only when the farthest point lies outside tolerance; both halves share
                // that point.
                if (maxDistance > tolerance && indexFarthest != firstPoint)
                {
                    //add the largest point that exceeds the tolerance
                    pointIndexsToKeep.Add(indexFarthest);
                    douglasPeuckerReduction(listOfPoints, firstPoint,
                        indexFarthest, tolerance, ref pointIndexsToKeep);
                    douglasPeuckerReduction(listOfPoints, indexFarthest,
                        lastPoint, tolerance, ref pointIndexsToKeep);
                }
            }
        }


        /// <summary>
        /// Returns the distance of a point from a line made from point1 and point2.
        /// http://mathworld.wolfram.com/Point-LineDistance2-DimensionalHtml
        /// </summary>
        public static double PerpendicularDistance(DoublePoint Point1, DoublePoint Point2, DoublePoint Point)
        {
            //Area = |(1/2)(x1y2 + x2y3 + x3y1 - x2y1 - x3y2 - x1y3)|   *Area of triangle
            //Base = v((x1-x2)²+(y1-y2)²)                               *Base of Triangle*
            //Area = .5*Base*H                                          *Solve for height
            //Height = Area/.5/Base

            if (Point1.X == Point2.X && Point1.Y == Point2.Y)
            {
                // Degenerate baseline: falls back to plain distance from the single point.
                return Math.Sqrt((Point1.X - Point.X) * (Point1.X - Point.X) + (Point1.Y - Point.Y) * (Point1.Y - Point.Y));
            }
            else
            {
                //Area = (x1 * y2 + x2 * y3 + x3 * y1 - x2 * y1 - x3 * y2 - x1 * y3) / 2
                var area = Math.Abs(.5 * (Point1.X * Point2.Y + Point2.X * Point.Y + Point.X * Point1.Y - Point2.X * Point1.Y - Point.X * Point2.Y - Point1.X * Point.Y));
                var bottom = Math.Sqrt(Math.Pow(Point1.X - Point2.X, 2) + Math.Pow(Point1.Y - Point2.Y, 2));
                // Height of the triangle is twice the area over the base.
                return area / bottom * 2;
            }
        }
    }
}
