using System.Linq;
using System.Windows;
using System.Windows.Media;
using LorroZo.UserControls;

/// <summary>
/// Draws a depth track on the map as a line through its points, in the highlight of its state.
/// </summary>
public sealed class TrackLineVisual : ScreenPathVisual
{
    private static readonly Pen TrackPen = CreatePen();
    private readonly VisualAssetTrackAsset _asset;

    public TrackLineVisual(VisualAssetTrackAsset asset) : base(asset)
    {
        _asset = asset;
    }

    private static Pen CreatePen()
    {
        var pen = new Pen(Brushes.SteelBlue, 2) { LineJoin = PenLineJoin.Round };
        pen.Freeze();
        return pen;
    }

    /// <summary>
    /// A track wholly outside the view is not traced.
    /// </summary>
    public override void Render(App.Commands.PanelControl surface)
    {
        BeginFigures(surface);
        using (DrawingContext dc = RenderOpen())
        {
            var track = _asset.Track;
            if (track?.Extent == null || surface.CurrentExtent() == null || !surface.CurrentExtent().Overlaps(track.Extent))
                return;
            StreamGeometry line = Trace(new[] { track.Track_points.Select(p => new Point(p.Longitude, p.Latitude)) }, false);
            if (line == null)
                return;
            dc.DrawGeometry(null, HitPen, line);
            dc.DrawGeometry(null, SelectionStyles.GetPen(TrackPen, State), line);
        }
    }
}
