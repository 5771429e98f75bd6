// Stands in for DotSpatial.Topology's Coordinate (DotSpatial is not served by any package
// registry): an x (easting or longitude), y (northing or latitude) pair.

namespace DotSpatial.Topology
{
    public class Coordinate
    {
        public Coordinate(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }
}
