// Stands in for DotSpatial.Topology's Point and MultiPoint (DotSpatial is not served by any
// package registry); NetTopologySuite's Point and MultiPoint do the geometry.
using System.Collections.Generic;
using System.Linq;

namespace DotSpatial.Topology
{
    public class Point : IBasicGeometry
    {
        public Point(Coordinate coordinate)
        {
            Coordinates = new List<Coordinate> { coordinate };
        }

        public IList<Coordinate> Coordinates { get; }

        public int NumGeometries => 1;

        public IBasicGeometry GetBasicGeometryN(int n) => this;

        public NetTopologySuite.Geometries.Geometry ToNts(NetTopologySuite.Geometries.GeometryFactory factory)
        {
            return factory.CreatePoint(new NetTopologySuite.Geometries.Coordinate(Coordinates[0].X, Coordinates[0].Y));
        }
    }

    public class MultiPoint : IBasicGeometry
    {
        public MultiPoint(IEnumerable<Coordinate> coordinates)
        {
            Coordinates = coordinates.ToList();
        }

        public IList<Coordinate> Coordinates { get; }

        public int NumGeometries => Coordinates.Count;

        public IBasicGeometry GetBasicGeometryN(int n) => new Point(Coordinates[n]);

        public NetTopologySuite.Geometries.Geometry ToNts(NetTopologySuite.Geometries.GeometryFactory factory)
        {
            return factory.CreateMultiPointFromCoords(Coordinates.Select(c => new NetTopologySuite.Geometries.Coordinate(c.X, c.Y)).ToArray());
        }
    }
}
