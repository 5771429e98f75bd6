using System.Globalization;
using System.Windows;
using System.Windows.Media;
using LorroZo.UserControls;

/// <summary>
/// Draws a project on the map as the rectangle of its extent, with its name while it is hovered
/// or selected.
/// </summary>
public sealed class ProjectExtentVisual : ScreenPathVisual
{
    private static readonly Pen OutlinePen = CreatePen();
    private static readonly Brush Fill = CreateFill();
    private readonly VisualAssetProjectAsset _asset;

    public ProjectExtentVisual(VisualAssetProjectAsset asset) : base(asset)
    {
        _asset = asset;
    }

    private static Pen CreatePen()
    {
        var pen = new Pen(Brushes.DarkOrange, 2);
        pen.Freeze();
        return pen;
    }

    private static Brush CreateFill()
    {
        var brush = new SolidColorBrush(Colors.DarkOrange) { Opacity = 0.1 };
        brush.Freeze();
        return brush;
    }

    public override void Render(App.Commands.PanelControl surface)
    {
        BeginFigures(surface);
        using (DrawingContext dc = RenderOpen())
        {
            var extent = _asset.Project?.Extent;
            if (extent == null)
                return;
            var corners = new[]
            {
                new Point(extent.MinLongitude, extent.MaxLatitude), new Point(extent.MaxLongitude, extent.MaxLatitude),
                new Point(extent.MaxLongitude, extent.MinLatitude), new Point(extent.MinLongitude, extent.MinLatitude)
            };
            StreamGeometry outline = Trace(new[] { corners }, true);
            if (outline == null)
                return;
            dc.DrawGeometry(SelectionStyles.GetBrush(Fill, State), SelectionStyles.GetPen(OutlinePen, State), outline);
            if (State != SelectableItem.SelectedState.Normal)
            {
                Point? topLeft = surface.GeoToScreen(extent.MinLongitude, extent.MaxLatitude);
                var label = new FormattedText(_asset.Project.Name ?? string.Empty, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface("Arial"), 12, Brushes.Black);
                if (topLeft.HasValue)
                    dc.DrawText(label, new Point(topLeft.Value.X + 4, topLeft.Value.Y - label.Height - 2));
            }
        }
    }
}
