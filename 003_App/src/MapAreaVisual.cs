using System.Windows;
using System.Windows.Media;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;

/// <summary>
/// Draws a project's defined map area on its map as a dashed rectangle; nothing while the project
/// has none.
/// </summary>
public sealed class MapAreaVisual : DrawingVisualComponentAsset
{
    private static readonly Pen AreaPen = CreatePen();
    private readonly MapDocument _area;

    public MapAreaVisual(MapDocument area) : base(area)
    {
        _area = area;
    }

    private static Pen CreatePen()
    {
        var pen = new Pen(Brushes.Red, 2) { DashStyle = DashStyles.Dash };
        pen.Freeze();
        return pen;
    }

    public override void Render(App.Commands.PanelControl surface)
    {
        using (DrawingContext dc = RenderOpen())
        {
            var extent = _area.DefinedMapArea;
            if (extent == null)
                return;
            Point? topLeft = surface.GeoToScreen(extent.MinLongitude, extent.MaxLatitude);
            Point? bottomRight = surface.GeoToScreen(extent.MaxLongitude, extent.MinLatitude);
            if (topLeft.HasValue && bottomRight.HasValue)
                dc.DrawRectangle(null, AreaPen, new Rect(topLeft.Value, bottomRight.Value));
        }
    }
}
