// Stands in for Petzold.Media3D's LineRange (Petzold.Media3D is not served by any package
// registry): a line of the 3-D scene through two points, such as the one under a viewport point.
using System.Windows.Media.Media3D;

namespace Petzold.Media3D
{
    public struct LineRange
    {
        public LineRange(Point3D point1, Point3D point2)
        {
            Point1 = point1;
            Point2 = point2;
        }

        public Point3D Point1 { get; }

        public Point3D Point2 { get; }

        /// <summary>
        /// The line's point at a height z; NaN when the line is level (or empty).
        /// </summary>
        public Point3D PointFromZ(double z)
        {
            if (Point1.Z == Point2.Z)
                return new Point3D(double.NaN, double.NaN, double.NaN);

            double along = (z - Point1.Z) / (Point2.Z - Point1.Z);
            return Point1 + along * (Point2 - Point1);
        }
    }
}
