/*
 * Draws one track depth sample on the map as a coloured dot whose look depends on selection state.
 * It is a small dot normally and a larger dot when hovered, which also pushes the depth to the
 * status bar. When selected, a larger dot is drawn with a rounded box showing depths, coordinates
 * and time. The box is placed on whichever side of the point faces the horizontal centre of the
 * view.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using LorroZo;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;

public sealed class TrackMarkerVisual : DrawingVisualComponentAsset
{
    TrackPointsViewModel _route;
    DepthSample _routePoint;
    /// <summary>
    /// Rebuilt on every GetLabel call; the field holds only the latest text.
    /// </summary>
    FormattedText _label;

    public TrackMarkerVisual(TrackPointMenuItem routePoint) : base(routePoint)
    {
        SetTrackPoint(routePoint.TrackPoint);
        _route = routePoint.Track;
        Visibility(true);
    }

    public DepthSample GetTrackPoint()
    {
        return _routePoint;
    }

    internal void SetTrackPoint(DepthSample value)
    {
        _routePoint = value;
    }

    private FormattedText GetLabel()
    {
        // The first label line holds the adjusted depth, the offset and the track's water level
        // offset, each formatted as a depth.
        var curTxt = string.Format("Current {0} {1}{2}",
            DepthUnitConverter.FormatDepth(GetTrackPoint().GetAdjustedDepth(), null, true),
            DepthUnitConverter.FormatDepth(GetTrackPoint().GetOffset(), null, true),
            DepthUnitConverter.FormatDepth(GetTrackPoint().Track.WaterLevelOffset_cm, null, true));
        var coords =
            $"{CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, GetTrackPoint().Latitude)} {CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, GetTrackPoint().Longitude)}";
        // The sample time is the track start plus the sample's order taken as milliseconds,
        // converted for display with the track's time zone and marked Local or UTC according to
        // the setting.
        var time =
            $"{DepthUnitConverter.ToDisplayTime(GetTrackPoint().Track.StartTime + TimeSpan.FromMilliseconds(GetTrackPoint().GetOrder()), GetTrackPoint().Track.TimeZone).ToString("HH:mm:ss.fff")}{(SettingsStore.TimeDisplaySetting == eTimeDisplaySetting.Local ? " Local" : " UTC")}";
        var text = $"{curTxt}\r\n{coords}\r\n{time}";
        _label = new FormattedText(text, CultureInfo.GetCultureInfo("en-us"),
            FlowDirection.LeftToRight, new Typeface("Verdana"), 10,
            Brushes.Black);
        return _label;
    }

    private Point GetTextBorderSize()
    {
        // Width is the label plus 3 and 6 pixels of padding, rounded, plus another 25; height is
        // fixed at 44. A 120-pixel label gives 129 + 25 = 154.
        var labelspacewidth = Math.Round(3 + GetLabel().Width + 6);
        var labelspaceheight = Math.Round(25d);
        return new Point(labelspacewidth + labelspaceheight, 8 + 36);
    }

    public override void Render(App.Commands.PanelControl args)
    {
        // When the point has no screen position, nothing is redrawn and the earlier drawing stays.
        var position = args.GeoToScreen(GetTrackPoint().Longitude, GetTrackPoint().Latitude);
        if (position.HasValue)
        {
            // Aligns the dot with the centre of a device pixel.
            position = new Point(Math.Round(position.Value.X) + 0.5, Math.Round(position.Value.Y) + 0.5);
            var drawingContext = RenderOpen();
            switch (State)
            {
                case SelectableItem.SelectedState.Normal:
                case SelectableItem.SelectedState.MultiSelected:
                    drawingContext.DrawEllipse(_route.BrushForTrackPoint(GetTrackPoint()), null, new Point(position.Value.X, position.Value.Y), 5, 5);
                    break;
                case SelectableItem.SelectedState.MouseOver:
                    drawingContext.DrawEllipse(_route.BrushForTrackPoint(GetTrackPoint()), null, new Point(position.Value.X, position.Value.Y), 8, 8);
                    // Hovering writes this sample's adjusted depth to the status bar as a side
                    // effect of rendering.
                    Views.MainViewModel.StatusBarViewModel.Depth = GetTrackPoint().GetAdjustedDepth();
                    break;
                case SelectableItem.SelectedState.Selected:
                    // Without an extent, center stays at MaxValue, so the point counts as left of
                    // centre and the box extends to the right.
                    var center = double.MaxValue;
                    if (args.CurrentExtent() != null)
                    {
                        center = (args.CurrentExtent().MinLongitude + args.CurrentExtent().MaxLongitude) / 2;
                    }
                    double textXPos;
                    if (GetTrackPoint().Longitude < center)
                    {
                        // The box starts 14 pixels left of the point, which is the 8-pixel dot
                        // radius plus 6, and extends right over the dot.
                        textXPos = position.Value.X - 8 - 6;
                    }
                    else
                    {
                        textXPos = position.Value.X + 8 + 6 - GetTextBorderSize().X;
                    }
                    drawingContext.DrawRoundedRectangle(new SolidColorBrush(Colors.White){Opacity = 0.9}, new Pen(Brushes.DarkGray, 1), new Rect(textXPos, position.Value.Y - 8 - 6, GetTextBorderSize().X, GetTextBorderSize().Y), 1, 1);
                    drawingContext.DrawEllipse(_route.BrushForTrackPoint(GetTrackPoint()), null, new Point(position.Value.X, position.Value.Y), 8, 8);
                    // Centres the text vertically in the box using the label's extent.
                    var textY = position.Value.Y - 8 - 6 + (GetTextBorderSize().Y - GetLabel().Extent) / 2;
                    double textX;
                    if (GetTrackPoint().Longitude < center)
                    {
                        // On the left-hand case the text starts 14 pixels right of the point,
                        // clear of the dot.
                        textX = position.Value.X + 8 + 6;
                    }
                    else
                    {
                        textX = textXPos + 6;
                    }
                    drawingContext.DrawText(GetLabel(), new Point(textX, textY));
                    break;
            }
            drawingContext.Close();
        }
    }
}
