using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;

public class PointMapLayerComponent : VectorMapLayerComponent
{
    private readonly Point point;

    public PointMapLayerComponent(Point point, LineStyle2 style)
        : base(style)
    {
        this.point = point;
    }

    public Point GetPoint()
    {
        return this.point;
    }

    public override IGeographicExtentProvider Component => this.GetPoint();

    public override VectorMapLayerComponent Clone()
    {
        // Copies geometry and style when present and keeps Id and layer state, so the clone
        // matches the original.
        var point = new PointMapLayerComponent(this.GetPoint()?.Clone(), this.Style?.CloneStyle()) { Id = this.Id };
        point.SetLayerState(this.GetLayerState());
        return point;
    }
}
