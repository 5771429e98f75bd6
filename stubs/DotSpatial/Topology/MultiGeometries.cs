// Stands in for DotSpatial.Topology's MultiLineString and MultiPolygon (DotSpatial is not served
// by any package registry); NetTopologySuite's multi-geometries do the geometry.
using System.Collections.Generic;
using System.Linq;

namespace DotSpatial.Topology
{
    public class MultiLineString : IBasicGeometry
    {
        private readonly LineString[] _lines;

        public MultiLineString(LineString[] lines)
        {
            _lines = lines;
        }

        public int NumGeometries => _lines.Length;

        public IList<Coordinate> Coordinates => _lines.SelectMany(l => l.Coordinates).ToList();

        public IBasicGeometry GetBasicGeometryN(int n) => _lines[n];

        public NetTopologySuite.Geometries.Geometry ToNts(NetTopologySuite.Geometries.GeometryFactory factory)
        {
            return factory.CreateMultiLineString(
                _lines.Select(l => (NetTopologySuite.Geometries.LineString)l.ToNts(factory)).ToArray());
        }
    }

    public class MultiPolygon : IBasicGeometry
    {
        private readonly Polygon[] _polygons;

        public MultiPolygon(Polygon[] polygons)
        {
            _polygons = polygons;
        }

        public int NumGeometries => _polygons.Length;

        public IList<Coordinate> Coordinates => _polygons.SelectMany(p => p.Coordinates).ToList();

        public IBasicGeometry GetBasicGeometryN(int n) => _polygons[n];

        public NetTopologySuite.Geometries.Geometry ToNts(NetTopologySuite.Geometries.GeometryFactory factory)
        {
            return factory.CreateMultiPolygon(
                _polygons.Select(p => (NetTopologySuite.Geometries.Polygon)p.ToNts(factory)).ToArray());
        }
    }
}
