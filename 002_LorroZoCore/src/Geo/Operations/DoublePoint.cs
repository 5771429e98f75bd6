/*
 * A mutable pair of doubles used as planar X/Y coordinates by the simplification code.
 */
namespace LorroZo.Core.Geo.Operations
{
    public struct DoublePoint
    {
        public double X;
        public double Y;


        public DoublePoint(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
