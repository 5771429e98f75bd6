// Stands in for DotSpatial.Topology's Polygon (DotSpatial is not served by any package registry);
// NetTopologySuite's Polygon does the geometry.
using System.Linq;

namespace DotSpatial.Topology
{
    public class Polygon : IBasicGeometry
    {
        public Polygon(LinearRing shell, LinearRing[] holes = null)
        {
            Shell = shell;
            Holes = holes ?? new LinearRing[0];
        }

        public LinearRing Shell { get; }

        public LinearRing[] Holes { get; }

        public System.Collections.Generic.IList<Coordinate> Coordinates => Shell.Coordinates;

        public int NumGeometries => 1;

        public IBasicGeometry GetBasicGeometryN(int n) => this;

        public NetTopologySuite.Geometries.Geometry ToNts(NetTopologySuite.Geometries.GeometryFactory factory)
        {
            return factory.CreatePolygon((NetTopologySuite.Geometries.LinearRing)Shell.ToNts(factory),
                Holes.Select(h => (NetTopologySuite.Geometries.LinearRing)h.ToNts(factory)).ToArray());
        }
    }
}
