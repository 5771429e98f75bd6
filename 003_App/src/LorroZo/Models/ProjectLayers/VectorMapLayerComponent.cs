using LorroZo.Core.Geo.Geometry;

namespace LorroZo.Models.ProjectLayers
{
    /// <summary>
    /// One shape of a vector layer with its own line style. Id is the component's stored id, which
    /// also keys its style rows in MapLayerComponentData.
    /// </summary>
    public abstract class VectorMapLayerComponent
    {
        protected VectorMapLayerComponent(LineStyle2 style)
        {
            Style = style;
        }

        public long Id { get; set; }

        public LineStyle2 Style { get; set; }

        public abstract IGeographicExtentProvider Component { get; }

        public abstract VectorMapLayerComponent Clone();
    }
}
