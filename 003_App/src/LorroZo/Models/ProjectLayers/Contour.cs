using LorroZo.Core.Geo.Geometry;

namespace LorroZo.Models.ProjectLayers
{
    /// <summary>
    /// A contour line at one depth, in centimetres.
    /// </summary>
    public class Contour : PolyLineMapLayerComponent
    {
        public Contour(PolyLine polyLine, LineStyle2 style, float value)
            : base(polyLine, style)
        {
            Value = value;
        }

        public float Value { get; }

        public override VectorMapLayerComponent Clone()
        {
            return new Contour(PolyLine?.Clone(), Style?.CloneStyle(), Value) { Id = Id };
        }
    }
}
