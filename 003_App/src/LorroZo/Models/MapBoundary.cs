using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;

namespace LorroZo.Models
{
    /// <summary>
    /// A project's boundary line: a shoreline or an area that gridding includes or excludes,
    /// optionally held at a fixed depth (centimetres).
    /// </summary>
    public class MapBoundary : PolyLineMapLayerComponent, IGeographicExtentProvider
    {
        public enum eMapBoundaryIncludeExclude { Include, Exclude }

        public MapBoundary(PolyLine polyLine, string name, long id, long polyLineId)
            : base(polyLine, new LineStyle2(null))
        {
            Name = name;
            Id = id;
            PolyLineId = polyLineId;
        }

        public string Name { get; set; }

        /// <summary>The id of the stored polyline; -1 while it is not stored.</summary>
        public long PolyLineId { get; set; }

        public bool IsBoundary { get; set; }

        public bool UseDepth { get; set; }

        public bool Visible { get; set; }

        public float Depth { get; set; }

        public eMapBoundaryIncludeExclude IncludeExclude { get; set; }

        /// <summary>The bounds of the boundary line; null without a line.</summary>
        public GeographicExtent Extent => PolyLine?.Extent;

        public override VectorMapLayerComponent Clone()
        {
            return new MapBoundary(PolyLine?.Clone(), Name, Id, PolyLineId)
            {
                Style = Style?.CloneStyle(), IsBoundary = IsBoundary, UseDepth = UseDepth, Visible = Visible, Depth = Depth, IncludeExclude = IncludeExclude
            };
        }
    }
}
