using System.Windows.Media;
using SelectedState = SelectableItem.SelectedState;

/// <summary>
/// One track point of the depth calibration, drawn over the echogram as a dot at its time and
/// depth in the look of its selection state.
/// </summary>
public sealed class TrackPointVisual : VisualAssetBase
{
    private readonly DepthSample trackPoint;
    private readonly Brush brush;
    private SelectedState selectedState;

    public TrackPointVisual(SonarTrackControl control, DepthSample trackPoint, Brush brush = null)
        : base(control)
    {
        this.trackPoint = trackPoint;
        this.brush = brush ?? Brushes.Red;
    }

    public DepthSample GetTrackPoint()
    {
        return trackPoint;
    }

    public SelectedState GetSelectedState()
    {
        return selectedState;
    }

    public void SetSelectedState(SelectedState value)
    {
        selectedState = value;
    }

    public override void Render3()
    {
        using (var drawingContext = RenderOpen())
        {
            // Depth is stored in hundredths of the plotted unit, as TrackPathLayer draws it.
            var point = Host.FindScreenPoint(trackPoint.GetOrder(), trackPoint.GetDepth() / 100.0);
            if (point.HasValue)
                drawingContext.DrawEllipse(SelectionStyles.GetBrush(brush, selectedState), null, point.Value, 4.0, 4.0);
        }
    }
}
