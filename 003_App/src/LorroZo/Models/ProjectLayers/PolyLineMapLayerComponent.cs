using LorroZo.Core.Geo.Geometry;

namespace LorroZo.Models.ProjectLayers
{
    public class PolyLineMapLayerComponent : VectorMapLayerComponent
    {
        /// <summary>The link table between polyline-type layers and their components.</summary>
        public const string TableName = "PolyLineMapLayerComponents";

        public PolyLineMapLayerComponent(PolyLine polyLine, LineStyle2 style)
            : base(style)
        {
            PolyLine = polyLine;
        }

        public PolyLine PolyLine { get; }

        public override IGeographicExtentProvider Component => PolyLine;

        public override VectorMapLayerComponent Clone()
        {
            return new PolyLineMapLayerComponent(PolyLine?.Clone(), Style?.CloneStyle()) { Id = Id };
        }
    }
}
