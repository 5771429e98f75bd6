/*
 * Map visual for a spot depth point that the user can drag. DragStart records the point's
 * position, each Dragging call sets latitude and longitude to that start plus the offset, and
 * DragEnd clears it. Render redraws the dot with a colour and size set by the selection state.
 * While dragging it also draws a label box with depth and coordinates, placed on the side of the
 * point nearer the centre of the view.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

using LorroZo.UserControls.GeoPlotter.DrawingVisuals;

using Views;

public sealed class WaypointDrawingVisual : DrawingVisualComponentAsset
{
    private readonly SpotDepthMapItem spotDepth;
    /// <summary>
    /// Position at drag start, with X as longitude and Y as latitude; null when no drag is in
    /// progress.
    /// </summary>
    private Point? dragStartLocation;

    public WaypointDrawingVisual(SpotDepthMapItem source)
        : base(source)
    {
        this.spotDepth = source;
        this.SetMovable(true);
    }

    public override void Dragging(Point offset)
    {
        if (this.dragStartLocation != null)
        {
            // The offset is measured from the drag start, not added step by step. Example: start
            // (lon 10, lat 50) and offset (0.2, -0.1) give lat 49.9 and lon 10.2.
            this.spotDepth.Latitude = this.dragStartLocation.Value.Y + offset.Y;
            this.spotDepth.Longitude = this.dragStartLocation.Value.X + offset.X;
        }

        base.Dragging(offset);
    }

    public override void DragStart()
    {
        // The position is recorded before the base call, so it is ready when the first Dragging
        // call arrives.
        this.dragStartLocation = new Point(this.spotDepth.Longitude, this.spotDepth.Latitude);
        base.DragStart();
    }

    public override void DragEnd()
    {
        // Once cleared, later Dragging calls leave the position unchanged.
        this.dragStartLocation = null;
        base.DragEnd();
    }

    private FormattedText GetLabel()
    {
        // Two decimal places; string.Format uses the current culture, so the decimal separator
        // follows it.
        var text = "Depth: " + string.Format("{0:0.00}{1}", this.spotDepth.DepthInUnit, DepthUnitConverter.GetDepthSuffix(null));

        var latLabel = "Lat: " + CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, this.spotDepth.Point.Latitude);

        var lonLabel = "Lon: " + CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, this.spotDepth.Point.Longitude);
        // Three lines (depth, latitude, longitude) in 10-unit Arial, black.
        return new FormattedText(
            text + Environment.NewLine + latLabel + Environment.NewLine + lonLabel,
            CultureInfo.GetCultureInfo("en-us"),
            FlowDirection.LeftToRight,
            new Typeface("Arial"),
            10,
            Brushes.Black);
    }

    private Point GetBoxSize()
    {
        // Width is the label width plus 9 units of padding, rounded, plus 23 units for the dot
        // side. Example: a label 60.4 wide gives 69 + 23 = 92 wide and 40 high, carried in a Point
        // as (width, height).
        var width = Math.Round(3 + this.GetLabel().Width + 6);
        var height = Math.Round(23.0);
        return new Point(width + height, 40.0);
    }

    public override void Render(App.Commands.PanelControl mapDrawingCtx)
    {
        // An off-screen or unmapped point returns null; then the visual is not reopened and keeps
        // its previous drawing.
        var point = mapDrawingCtx.GeoToScreen(this.spotDepth.Point.Longitude, this.spotDepth.Point.Latitude);
        if (point != null)
        {
            // Rounding and adding 0.5 puts the point on a pixel centre, so the dot's edges are
            // drawn crisply.
            point = new Point(Math.Round(point.Value.X) + 0.5, Math.Round(point.Value.Y) + 0.5);
            // Opening replaces the whole previous drawing, so any state without a case below ends
            // up with nothing drawn.
            var renderCtx = this.RenderOpen();
            switch (this.State)
            {
                case SelectableItem.SelectedState.Normal:

                    renderCtx.DrawEllipse(Brushes.Red, null, point.Value, 5, 5);
                    break;
                case SelectableItem.SelectedState.MouseOver:
                    renderCtx.DrawEllipse(Brushes.Aqua, null, point.Value, 5, 5);
                    // Hovering also pushes this point's depth, in centimetres, to the status bar.
                    Views.MainViewModel.StatusBarViewModel.Depth = this.spotDepth.DepthCm;
                    break;
                case SelectableItem.SelectedState.Selected:
                case SelectableItem.SelectedState.MultiSelected:
                    renderCtx.DrawEllipse(Brushes.Yellow, null, point.Value, 7, 7);
                    Views.MainViewModel.StatusBarViewModel.Depth = this.spotDepth.DepthCm;
                    break;
                case SelectableItem.SelectedState.Dragging:
                    // Without a view extent every longitude is below this value, so the box always
                    // opens to the right of the point.
                    var halfScreen = double.MaxValue;
                    if (mapDrawingCtx.CurrentExtent() != null)
                    {
                        // Longitude at the middle of the visible area.
                        halfScreen = (mapDrawingCtx.CurrentExtent().MinLongitude + mapDrawingCtx.CurrentExtent().MaxLongitude) / 2;
                    }

                    // In the left half the box starts 13 units left of the point and extends
                    // right; otherwise it ends 13 units right of the point and extends left.
                    // Example: a point at x 200 and a box 92 wide give x 187 in the left half and
                    // x 121 in the right half.
                    var boxX = this.spotDepth.Point.Longitude < halfScreen ? point.Value.X - 7 - 6 : (point.Value.X + 7 + 6) - this.GetBoxSize().X;
                    var boxPoint = new Point(
                        boxX,
                        point.Value.Y - 7 - 6);

                    var box = new Rect(boxPoint.X, boxPoint.Y, this.GetBoxSize().X, this.GetBoxSize().Y);

                    renderCtx.DrawRoundedRectangle(
                        new SolidColorBrush { Color = Colors.White, Opacity = 0.9 },
                        new Pen(Brushes.DarkGray, 1),
                        box,
                        1,
                        1);

                    renderCtx.DrawEllipse(Brushes.Red, null, point.Value, 7, 7);

                    var label = this.GetLabel();

                    // Centres the text vertically in the 40-unit box, using the text's drawn
                    // height.
                    var labelY = boxPoint.Y + ((this.GetBoxSize().Y - label.Extent) / 2);
                    // In the left-half case the text starts 13 units right of the point, clear of
                    // the dot (radius 7); otherwise it starts 6 units inside the box.
                    var labelX = this.spotDepth.Point.Longitude < halfScreen ? point.Value.X + 7 + 6 : boxPoint.X + 6;
                    renderCtx.DrawText(label, new Point(labelX, labelY));

                    break;
            }

            // Closing commits the drawing; it is not shown until this runs.
            renderCtx.Close();
        }
    }
}
