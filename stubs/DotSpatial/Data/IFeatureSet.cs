// Stands in for DotSpatial.Data's IReproject, IFeatureSet and IFeature (DotSpatial is not served by
// any package registry).
using System.Collections.Generic;
using System.Data;
using DotSpatial.Projections;
using DotSpatial.Topology;

namespace DotSpatial.Data
{
    public interface IReproject
    {
        /// <summary>The coordinate system the coordinates are given in.</summary>
        ProjectionInfo Projection { get; set; }
    }

    public interface IFeatureSet : IReproject
    {
        IList<IFeature> Features { get; }
    }

    public interface IFeature
    {
        IBasicGeometry BasicGeometry { get; }

        /// <summary>The feature's row in its feature set's attribute table.</summary>
        DataRow DataRow { get; }
    }

    internal sealed class Feature : IFeature
    {
        public Feature(IBasicGeometry geometry, DataRow row)
        {
            BasicGeometry = geometry;
            DataRow = row;
        }

        public IBasicGeometry BasicGeometry { get; }

        public DataRow DataRow { get; }
    }
}
