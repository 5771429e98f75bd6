// Stands in for DotSpatial.Topology's LineString and LinearRing (DotSpatial is not served by any
// package registry); NetTopologySuite's LineString and LinearRing do the geometry.
using System.Collections.Generic;
using System.Linq;

namespace DotSpatial.Topology
{
    public class LineString : IBasicGeometry
    {
        public LineString(IEnumerable<Coordinate> coordinates)
        {
            Coordinates = coordinates.ToList();
        }

        public IList<Coordinate> Coordinates { get; }

        public int NumGeometries => 1;

        public IBasicGeometry GetBasicGeometryN(int n) => this;

        public virtual NetTopologySuite.Geometries.Geometry ToNts(NetTopologySuite.Geometries.GeometryFactory factory)
        {
            return factory.CreateLineString(ToNtsCoordinates());
        }

        internal NetTopologySuite.Geometries.Coordinate[] ToNtsCoordinates()
        {
            return Coordinates.Select(c => new NetTopologySuite.Geometries.Coordinate(c.X, c.Y)).ToArray();
        }
    }

    /// <summary>A closed line string: its first and last coordinates are the same.</summary>
    public class LinearRing : LineString
    {
        public LinearRing(IEnumerable<Coordinate> coordinates) : base(coordinates)
        {
        }

        public override NetTopologySuite.Geometries.Geometry ToNts(NetTopologySuite.Geometries.GeometryFactory factory)
        {
            return factory.CreateLinearRing(ToNtsCoordinates());
        }
    }
}
