using System;
using System.Collections.Generic;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.Models.ProjectLayers
{
    /// <summary>
    /// One polygon of a layer. Its detail rows (style and, for subclasses, their values) are kept
    /// under the meta id that the polygon store hands out.
    /// </summary>
    public class PolygonMapLayerComponent : VectorMapLayerComponent
    {
        /// <summary>The link table between polygon-type layers and their components.</summary>
        public const string TableName = "PolygonMapLayerComponents";

        private long metaId;

        public PolygonMapLayerComponent(Polygon polygon, LineStyle2 style)
            : base(style)
        {
            Polygon = polygon;
        }

        public Polygon Polygon { get; }

        public override IGeographicExtentProvider Component => Polygon;

        public void CompMetaUpdate(long id)
        {
            metaId = id;
        }

        public long GetMetaId()
        {
            return metaId;
        }

        /// <summary>The pairs stored as the component's detail rows.</summary>
        public virtual IEnumerable<Tuple<string, string>> GetTypedColumns()
        {
            return Style?.ToPairs() ?? new List<Tuple<string, string>>();
        }

        public override VectorMapLayerComponent Clone()
        {
            var clone = new PolygonMapLayerComponent(Polygon?.Clone(), Style?.CloneStyle()) { Id = Id };
            clone.CompMetaUpdate(GetMetaId());
            return clone;
        }
    }
}
