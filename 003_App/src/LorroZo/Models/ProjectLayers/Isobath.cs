using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.Models.ProjectLayers
{
    /// <summary>
    /// A depth band: the area between a shallower and a deeper depth, both in centimetres.
    /// </summary>
    public class Isobath : PolygonMapLayerComponent
    {
        private const string DepthKey = "Depth";
        private const string DepthToKey = "DepthTo";

        public Isobath(Polygon polygon, LineStyle2 style, float depth, float depthTo)
            : base(polygon, style)
        {
            DepthMm = depth;
            DepthToMm = depthTo;
        }

        /// <summary>The shallower edge of the band.</summary>
        public float DepthMm { get; }

        /// <summary>The deeper edge of the band.</summary>
        public float DepthToMm { get; }

        public override IEnumerable<Tuple<string, string>> GetTypedColumns()
        {
            var columns = new List<Tuple<string, string>>(base.GetTypedColumns())
            {
                new Tuple<string, string>(DepthKey, DepthMm.ToString("R", CultureInfo.InvariantCulture)),
                new Tuple<string, string>(DepthToKey, DepthToMm.ToString("R", CultureInfo.InvariantCulture)),
            };
            return columns;
        }

        /// <summary>
        /// Rebuilds a stored isobath; a missing depth row reads as 0.
        /// </summary>
        public static Isobath CreateFromDb(long id, long metaId, Polygon polygon, LineStyle2 style, IEnumerable<Tuple<string, string>> columns)
        {
            var isobath = new Isobath(polygon, style, ReadDepth(columns, DepthKey), ReadDepth(columns, DepthToKey)) { Id = id };
            isobath.CompMetaUpdate(metaId);
            return isobath;
        }

        private static float ReadDepth(IEnumerable<Tuple<string, string>> columns, string key)
        {
            var value = columns?.LastOrDefault(c => c.Item1 == key)?.Item2;
            return value == null ? 0f : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public override VectorMapLayerComponent Clone()
        {
            var clone = new Isobath(Polygon?.Clone(), Style?.CloneStyle(), DepthMm, DepthToMm) { Id = Id };
            clone.CompMetaUpdate(GetMetaId());
            return clone;
        }
    }
}
