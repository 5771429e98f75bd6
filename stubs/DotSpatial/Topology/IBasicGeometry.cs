// Stands in for DotSpatial.Topology's IBasicGeometry (DotSpatial is not served by any package
// registry). Each geometry is turned into its NetTopologySuite counterpart when a feature set is
// saved.
using System.Collections.Generic;

namespace DotSpatial.Topology
{
    public interface IBasicGeometry
    {
        /// <summary>The number of parts: 1 for a single geometry, the part count for a multi-geometry.</summary>
        int NumGeometries { get; }

        /// <summary>Every vertex of the geometry, part after part (a polygon gives its shell's).</summary>
        IList<Coordinate> Coordinates { get; }

        /// <summary>Part <paramref name="n"/>; a single geometry is its own part 0.</summary>
        IBasicGeometry GetBasicGeometryN(int n);

        NetTopologySuite.Geometries.Geometry ToNts(NetTopologySuite.Geometries.GeometryFactory factory);
    }
}
