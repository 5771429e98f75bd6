/*
 * Draws a tide chart on three canvases from a TideControlViewModel: a plot area holding the tide
 * curve and its points, a depth axis and a time axis. DrawControl rebuilds the whole chart: it
 * clears the canvases, GetTimeSpan fixes the depth range and step, and the track span, grid, curve
 * and point dots are then added in that order. ValueToPixelY and TimestampToPixelX map data to
 * pixels, and the same mapping places the dashed cursor that follows the mouse. Clicking a point
 * sets the view model's selection, and a SelectedTideOffsetPoint change only restyles ellipses
 * instead of redrawing. The cursor elements exist only after Main_MouseEnter has run, so that
 * handler must come before any mouse-move handling.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using LorroZo.Models;
using LorroZo.ViewModels;

namespace Views
{
   public sealed partial class TideChartControl : UserControl
   {
      /// <summary>
      /// The current DataContext when it is a TideControlViewModel, otherwise null; it is
      /// subscribed to only while held here.
      /// </summary>
      private TideControlViewModel _viewModel;

      private static readonly DoubleCollection _dashArray = new DoubleCollection(new List<double> { 5, 2 });

      private DateTimeOffset _minTime;
      private DateTimeOffset _maxTime;
      private TimeSpan _minorTickSpacing;
      /// <summary>
      /// Depth axis bounds and grid step in the units returned by
      /// DepthUnitConverter.FormatDepthValue; set by GetTimeSpan and read by ValueToPixelY and
      /// DrawValueMarkers.
      /// </summary>
      private double _maxValue;
      private double _minValue;
      private double _valueSpacing;

      /// <summary>
      /// Frozen brushes are immutable, so one instance can be shared by every point ellipse.
      /// </summary>
      private static readonly SolidColorBrush _selectedOffsetBrush;
      private static readonly SolidColorBrush _offsetPointBrush;

      /// <summary>
      /// The point most recently styled as selected, so that SelectTideOffset can restyle it when
      /// the selection moves on.
      /// </summary>
      private TideOffsetPoint _selectedTideOffsetPoint;
      /// <summary>
      /// Cursor parts: horizontal depth line, vertical time line, depth label and time label. They
      /// are null until Main_MouseEnter creates them.
      /// </summary>
      private Line _mouseMoveCursorLine;
      private Line _mouseMoveCursorLineV;
      private Label _mouseMoveCursorLabel;
      private Label _mouseMoveCursorLabelT;

      static TideChartControl()
      {
         _offsetPointBrush = new SolidColorBrush()
         {
            Color = Colors.Red,
            Opacity = .5,
         };
         _offsetPointBrush.Freeze();


         _selectedOffsetBrush = new SolidColorBrush()
         {
            Color = Colors.Red,
            Opacity = 1,
         };
         _selectedOffsetBrush.Freeze();
      }

      public TideChartControl()
      {
         this.InitializeComponent();
         DataContextChanged += TideControl_DataContextChanged;
      }

      /// <summary>
      /// Moves the PropertyChanged subscription from the old view model to the new one, so a
      /// replaced view model no longer triggers redraws; a non-view-model DataContext empties the
      /// chart.
      /// </summary>
      private void TideControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
         if (_viewModel != null)
         {
            _viewModel.PropertyChanged -= _viewModel_PropertyChanged;
            var _ = _viewModel.TideOffsetPoints;
         }

         _viewModel = e.NewValue as TideControlViewModel;

         if (_viewModel != null)
         {
            _viewModel.PropertyChanged += _viewModel_PropertyChanged;
            var _ = _viewModel.TideOffsetPoints;
            DrawControl();
         }
         else
         {
            ClearControl();
         }

      }

      /// <summary>
      /// A TideOffsetPoints change or any other property triggers a full redraw, while a selection
      /// change only restyles ellipses; a selection set to null is ignored.
      /// </summary>
      private void _viewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
      {
         if (args.PropertyName == nameof(TideControlViewModel.TideOffsetPoints))
         {
            DrawControl();
         }
         else if (args.PropertyName == nameof(TideControlViewModel.SelectedTideOffsetPoint))
         {
            if (_viewModel.SelectedTideOffsetPoint != null)
            {
               SelectTideOffset(_viewModel.SelectedTideOffsetPoint);
            }
         }
         else
         {
            DrawControl();
         }
      }

      private void GetTimeSpan()
      {
         // When either time is missing, the previous range and step stay unchanged.
         if (_viewModel.StartTime.HasValue && _viewModel.EndTime.HasValue)
         {
            _minTime = _viewModel.StartTime.Value;
            _maxTime = _viewModel.EndTime.Value;
            _minorTickSpacing = new TimeSpan(3, 0, 0); // 3 hours

            // Despite its name, this value is the spread between the highest and lowest tide
            // values after conversion, and it picks the grid step.
            var hoursApart = (DepthUnitConverter.FormatDepthValue(_viewModel.MaxTideValue, null) - DepthUnitConverter.FormatDepthValue(_viewModel.MinTideValue, null));

            if (hoursApart <= 1)
            {
               _valueSpacing = .1;
            }
            else if (hoursApart <= 5)
            {
               _valueSpacing = .5;
            }
            else if (hoursApart <= 8)
            {
               _valueSpacing = 1;
            }
            else if (hoursApart <= 15)
            {
               _valueSpacing = 2;
            }
            else
            {
               _valueSpacing = 5;
            }

            // Rounds each extreme to a multiple of the step and adds two steps of margin. For
            // example, max 3.2 and min 0.4 give a spread of 2.8 and a step of 0.5; max becomes
            // round(6.4)·0.5+1.0 = 4.0 and min becomes round(0.8)·0.5−1.0 = −0.5. Math.Round uses
            // round-half-to-even by default.
            _maxValue = Math.Round(DepthUnitConverter.FormatDepthValue(_viewModel.MaxTideValue, null) / _valueSpacing) * _valueSpacing + (2 * _valueSpacing);
            _minValue = Math.Round(DepthUnitConverter.FormatDepthValue(_viewModel.MinTideValue, null) / _valueSpacing) * _valueSpacing - (2 * _valueSpacing);

         }
      }


      /// <summary>
      /// Linear map with _minValue at the canvas bottom and _maxValue at the top. With height 200
      /// and range −0.5..4.0, a value of 1.75 gives 200 − (200/4.5)·2.25 = 100. An empty range
      /// returns 0.
      /// </summary>
      private double ValueToPixelY(double value)
      {
         if (_maxValue != _minValue)
         {
            return plotCanvas.RenderSize.Height - (plotCanvas.RenderSize.Height / (_maxValue - _minValue)) * (value - _minValue);
         }
         else return 0;
      }

      /// <summary>
      /// Despite its name, secondsPerPixel holds pixels per second. With width 600 and a 12-hour
      /// span (43200 s), a time 3 hours after start gives 10800·600/43200 = 150. A missing or
      /// non-increasing range returns 0.
      /// </summary>
      private double TimestampToPixelX(DateTimeOffset timestamp)
      {
         if (_viewModel.EndTime != null && _viewModel.StartTime != null && _viewModel.StartTime.Value < _viewModel.EndTime.Value)
         {
            var timestampSeconds = (timestamp - _viewModel.StartTime.Value).TotalSeconds;
            var width = plotCanvas.RenderSize.Width;
            var totalSeconds = (_viewModel.EndTime.Value - _viewModel.StartTime.Value).TotalSeconds;
            var secondsPerPixel = width / totalSeconds;

            return timestampSeconds * secondsPerPixel;
         }
         else return 0;
      }

      /// <summary>
      /// Shared style for the axis labels; the callers set the width, alignment and position.
      /// </summary>
      private Label CreateMarkerLabel()
      {
         return new Label
         {
            Height = 20,
            FontFamily = new FontFamily("Cascadia Mono"),
            FontSize = 12,
            Foreground = Brushes.DarkGray,
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(1),
            Padding = new Thickness(0)
         };
      }

      private Line CreateMarkerLine()
      {
         return new Line
         {
            Stroke = Brushes.DarkGray,
            StrokeThickness = 1,
            Fill = Brushes.Transparent,
            SnapsToDevicePixels = true,
         };
      }

      /// <summary>
      /// One horizontal grid line and label per step, starting at _minValue. The loop stops before
      /// _maxValue: range −0.5..4.0 with step 0.5 gives 9 markers, from −0.5 to 3.5.
      /// </summary>
      private void DrawValueMarkers()
      {
         Label label;
         Line line;
         int iMarker;
         double currentValue;

         var numMarkers = (_maxValue - _minValue) / _valueSpacing;

         for (iMarker = 0; iMarker < numMarkers; iMarker++)
         {
            currentValue = _minValue + (iMarker * _valueSpacing);

            // When markers would be under 20 px apart (9 markers need a height below 180), only
            // odd-indexed markers are drawn.
            if (plotCanvas.ActualHeight / numMarkers < 20 && iMarker % 2 != 1)
            {
               continue;
            }

            label = CreateMarkerLabel();
            // The axis value is converted back with ToCentimetres so that FormatDepth can format
            // it with its unit.
            label.Content = DepthUnitConverter.FormatDepth(DepthUnitConverter.ToCentimetres(currentValue, null), null, true);
            label.Width = 50;
            label.HorizontalContentAlignment = HorizontalAlignment.Right;
            label.VerticalContentAlignment = VerticalAlignment.Center;
            Canvas.SetRight(label, 0);
            // Placing the label 20 px, its own height, above the line puts its bottom edge on the
            // grid line.
            Canvas.SetTop(label, ValueToPixelY(currentValue) - 20);
            depthAxisCanvas.Children.Add(label);

            line = CreateMarkerLine();
            line.X1 = 0;
            line.X2 = plotCanvas.ActualWidth;
            line.Y1 = ValueToPixelY(currentValue);
            line.Y2 = line.Y1;
            plotCanvas.Children.Add(line);
         }
      }

      private void DrawTimeSpanMarkers()
      {
         double hoursBetweenMarkers;
         Label label;
         Line line;

         // Chooses the marker interval from the span: under 4 h gives 0.25 h, under 8 gives 0.5,
         // under 16 gives 1, under 24 gives 2, under 48 gives 6, and anything longer gives 12.
         if (_viewModel.StartTime != null && _viewModel.EndTime != null)
         {
            hoursBetweenMarkers = 1;

            if ((_viewModel.EndTime.Value - _viewModel.StartTime.Value).TotalHours < 4)
            {
               hoursBetweenMarkers = .25;
            }
            else if ((_viewModel.EndTime.Value - _viewModel.StartTime.Value).TotalHours < 8)
            {
               hoursBetweenMarkers = .5;
            }
            else if ((_viewModel.EndTime.Value - _viewModel.StartTime.Value).TotalHours < 16)
            {
               hoursBetweenMarkers = 1;
            }
            else if ((_viewModel.EndTime.Value - _viewModel.StartTime.Value).TotalHours < 24)
            {
               hoursBetweenMarkers = 2;
            }
            else if ((_viewModel.EndTime.Value - _viewModel.StartTime.Value).TotalHours < 48)
            {
               hoursBetweenMarkers = 6;
            }
            else
            {
               hoursBetweenMarkers = 12;
            }

            // Steps start forward an hour at a time until its display-time hour is midnight or a
            // multiple of the interval, keeping the minutes. For example, 07:30 with a 6-hour
            // interval stops at 12:30. Intervals of 0.25 and 0.5 divide every whole hour, so those
            // stop at once.
            var start = _viewModel.StartTime.Value;
            while (true)
            {
               var localStart = DepthUnitConverter.ToDisplayTime(start, _viewModel.TimeZone);
               if (localStart.Hour == 0 || localStart.Hour % hoursBetweenMarkers == 0)
               {
                  break;
               }
               start = start.AddHours(1);
            }

            // Steps end backward in the same way, so both outer markers fall on aligned hours.
            var end = _viewModel.EndTime.Value;
            while (true)
            {
               var localStart = DepthUnitConverter.ToDisplayTime(end, _viewModel.TimeZone);
               if (localStart.Hour == 0 || localStart.Hour % hoursBetweenMarkers == 0)
               {
                  break;
               }
               end = end.AddHours(-1);
            }

            // The loop runs while i < numMarkers, so no marker is drawn at the aligned end itself.
            var numMarkers = (end - start).TotalHours / hoursBetweenMarkers;

            var minLabelWidth = 40;


            for (int iMarker = 0; iMarker < numMarkers; iMarker++)
            {
               var currentTime = start.AddHours(iMarker * hoursBetweenMarkers);

               // When markers would be closer than the 40 px label width, only odd-indexed markers
               // are drawn.
               if (plotCanvas.ActualWidth / numMarkers < minLabelWidth && iMarker % 2 != 1)
               {
                  continue;
               }



               label = CreateMarkerLabel();
               label.Content = DepthUnitConverter.ToDisplayTime(currentTime, _viewModel.TimeZone).ToShortTimeString();
               label.Width = minLabelWidth;
               label.HorizontalContentAlignment = HorizontalAlignment.Center;
               label.VerticalContentAlignment = VerticalAlignment.Center;
               // The label's left edge sits one label width before the marker, so the label ends
               // at the grid line.
               Canvas.SetLeft(label, TimestampToPixelX(currentTime) - minLabelWidth);
               Canvas.SetTop(label, 0);
               timeAxisCanvas.Children.Add(label);

               line = CreateMarkerLine();
               line.X1 = TimestampToPixelX(currentTime);
               line.X2 = line.X1;
               line.Y1 = 0;
               line.Y2 = plotCanvas.ActualHeight;
               plotCanvas.Children.Add(line);
            }
         }
      }


      /// <summary>
      /// Shades the track's time range as a full-height gray band. It is added first, so later
      /// children draw over it.
      /// </summary>
      private void DrawTrackTimeSpan()
      {
         if (_viewModel.TrackStartTime != null && _viewModel.TrackEndTime != null)
         {
            var rect = new Rectangle
            {
               Fill = Brushes.LightGray,
            };

            rect.Width = TimestampToPixelX(_viewModel.TrackEndTime.Value) - TimestampToPixelX(_viewModel.TrackStartTime.Value);
            rect.Height = plotCanvas.ActualHeight;

            Canvas.SetLeft(rect, TimestampToPixelX(_viewModel.TrackStartTime.Value));
            Canvas.SetBottom(rect, 0);
            plotCanvas.Children.Add(rect);
         }
      }

      private void ClearControl()
      {
         plotCanvas.Children.Clear();
         timeAxisCanvas.Children.Clear();
         depthAxisCanvas.Children.Clear();
      }

      /// <summary>
      /// The order matters. GetTimeSpan must set the depth scale before anything uses
      /// ValueToPixelY. Children added later draw on top, so the ellipses added last sit above the
      /// curve and receive mouse input.
      /// </summary>
      private void DrawControl()
      {
         if (_viewModel != null)
         {
            ClearControl();
            GetTimeSpan();
            DrawTrackTimeSpan();
            DrawValueMarkers();
            DrawTimeSpanMarkers();
            if (_viewModel.TideOffsetPoints != null && _viewModel.TideOffsetPoints.Count > 0)
            {
               plotCanvas.Children.Add(GetTideCurvePolyLine());
            }
            if (_viewModel.TideOffsetPoints != null && _viewModel.TideOffsetPoints.Count > 0)
            {
               foreach (var offsetPoint in _viewModel.TideOffsetPoints)
               {
                  plotCanvas.Children.Add(CreateTideOffsetPointEllipse(offsetPoint));
               }
            }
         }
      }
      /// <summary>
      /// Rebuilding on every render pass keeps the chart matched to the canvases' current size.
      /// </summary>
      protected override void OnRender(DrawingContext drawingContext)
      {
         if (_viewModel != null)
         {
            DrawControl();
         }

         base.OnRender(drawingContext);
      }

      #region "Tide offset curve"



      /// <summary>
      /// Linear interpolation of Y at xValue along the segment. For example, (−50,100) to (50,200)
      /// at x=0 gives fraction 0.5 and Y 150.
      /// </summary>
      private double Interpolate(Point point1, Point point2, double xValue)
      {
         double xFraction = (xValue - point1.X) / (point2.X - point1.X);
         return point1.Y + (point2.Y - point1.Y) * xFraction;
      }

      private Polyline GetTideCurvePolyLine()
      {
         if (_viewModel != null && _viewModel.TideOffsetPoints != null && _viewModel.TideOffsetPoints.Count > 0)
         {
            var path = new Polyline();
            path.Name = "Solid";
            path.Stroke = new SolidColorBrush
            {
               Color = Color.FromArgb(255, 90, 136, 167)
            };
            path.StrokeThickness = 2.0;
            path.Fill = Brushes.Transparent;
            path.StrokeStartLineCap = PenLineCap.Round;
            path.StrokeEndLineCap = PenLineCap.Round;
            path.StrokeLineJoin = PenLineJoin.Round;
            path.FillRule = FillRule.Nonzero;

            var points = new List<Point>();
            foreach (var point in _viewModel.TideOffsetPoints)
            {
               // Depths are converted like the axis range, so curve and grid share one scale.
               points.Add(new Point(TimestampToPixelX(point.Time), ValueToPixelY(DepthUnitConverter.FormatDepthValue(point.Depth_cm, null))));
            }
            // One point becomes a flat line across the whole plot width at its level.
            if (points.Count == 1)
            {
               points = new List<Point>
               {
                  new Point(0,points[0].Y),
                  new Point(plotCanvas.RenderSize.Width, points[0].Y)
               };
            }
            else
            {
               // Extending or trimming points if necessary
               for (int i = 0; i < points.Count; i++)
               {
                  // A point left of the plot is pulled to x=0, with Y interpolated toward the next
                  // point when that point is inside. If it is the last point, it is pinned at 0
                  // and a matching point is added at the right edge, which ends the loop.
                  if (points[i].X < 0)
                  {
                     if (i < points.Count - 1 && points[i + 1].X > 0)
                     {
                        double newY = Interpolate(points[i], points[i + 1], 0);
                        points[i] = new Point(0, newY);
                     }
                     else if (i == points.Count - 1)
                     {
                        points[i] = new Point(0, points[i].Y);
                        points.Add(new Point(plotCanvas.RenderSize.Width, points[i].Y));
                        break;
                     }
                  }
                  else if (points[i].X > plotCanvas.RenderSize.Width)
                  {
                     // A point right of the plot is cut at the right edge, with Y interpolated
                     // from the previous point. If it is the first point, it is moved to x=0 and a
                     // point at the right edge is appended at the same level.
                     if (i > 0 && points[i - 1].X < plotCanvas.RenderSize.Width)
                     {
                        double newY = Interpolate(points[i - 1], points[i], plotCanvas.RenderSize.Width);
                        points[i] = new Point(plotCanvas.RenderSize.Width, newY);
                     }
                     else if (i == 0)
                     {
                        points[i] = new Point(0, points[i].Y);
                        points.Add(new Point(plotCanvas.RenderSize.Width, points[i].Y));
                     }
                  }
               }
            }


            foreach (var point in points)
            {
               path.Points.Add(point);
            }

            return path;
         }
         return null;
      }


      #endregion

      #region "Tide offset dot points"

      /// <summary>
      /// The Tag holds the TideOffsetPoint, which is how the handlers and
      /// ContainerSetSelectedTideOffset find the data behind an ellipse.
      /// </summary>
      private Ellipse CreateTideOffsetPointEllipse(TideOffsetPoint tideOffsetPoint)
      {
         var ellipse = new Ellipse
         {
            Tag = tideOffsetPoint,
         };
         SetTidePointEllipseInitialProperties(ellipse);
         ellipse.MouseDown += (s, e) =>
         {
            var clickedPoint = (s as Ellipse).Tag as TideOffsetPoint;
            if (clickedPoint != null)
            {
               // Only the view model is updated here. Restyling follows through
               // _viewModel_PropertyChanged when the view model raises the SelectedTideOffsetPoint
               // change.
               _viewModel.SelectedTideOffsetPoint = clickedPoint;
            }
         };
         ellipse.MouseEnter += Ellipse_MouseEnter;
         ellipse.MouseLeave += Ellipse_MouseLeave;
         return ellipse;
      }

      private void SetTidePointEllipseInitialProperties(Ellipse ellipse)
      {
         var tidePoint = ellipse.Tag as TideOffsetPoint;
         // Size and brush depend on whether this point is the view model's current selection: 12
         // px and opaque, or 6 px and half transparent. Integer division by 2 (6 or 3) centres the
         // dot on the data position.
         var dim = tidePoint == _viewModel.SelectedTideOffsetPoint ? 12 : 6;
         ellipse.Width = dim;
         ellipse.Height = dim;
         ellipse.Fill = tidePoint == _viewModel.SelectedTideOffsetPoint ? _selectedOffsetBrush : _offsetPointBrush;
         ellipse.ToolTip = $"Middle click to remove\n{DepthUnitConverter.ToDisplayTime(tidePoint.Time, _viewModel.TimeZone).ToString("MM/dd/yyyy @ HH:mm")} \n{DepthUnitConverter.FormatDepth(tidePoint.Depth_cm, null, true)}";
         ellipse.Tag = tidePoint;
         Canvas.SetLeft(ellipse, TimestampToPixelX(tidePoint.Time) - dim / 2);
         Canvas.SetTop(ellipse, ValueToPixelY(DepthUnitConverter.FormatDepthValue(tidePoint.Depth_cm, null)) - dim / 2);
      }

      /// <summary>
      /// Hover enlarges the dot to 10 px and re-centres it by subtracting half that size from the
      /// data position.
      /// </summary>
      private void Ellipse_MouseEnter(object sender, MouseEventArgs e)
      {
         (sender as Ellipse).Width = 10;
         (sender as Ellipse).Height = 10;
         var offset = (sender as Ellipse).Tag as TideOffsetPoint;
         if (offset != null)
         {
            Canvas.SetLeft((sender as Ellipse), TimestampToPixelX(offset.Time) - 5);
            Canvas.SetTop((sender as Ellipse), ValueToPixelY(DepthUnitConverter.FormatDepthValue(offset.Depth_cm, null)) - 5);
         }
      }

      /// <summary>
      /// Instead of shrinking it back, this replaces the ellipse with a new one, which restores the
      /// size and brush for the current selection and wires new handlers. The new ellipse is
      /// appended, so it ends on top.
      /// </summary>
      private void Ellipse_MouseLeave(object sender, MouseEventArgs e)
      {
         var offset = (sender as Ellipse).Tag as TideOffsetPoint;
         if (offset != null)
         {
            plotCanvas.Children.Remove((sender as Ellipse));
            plotCanvas.Children.Add(CreateTideOffsetPointEllipse(offset));
         }
      }

      /// <summary>
      /// Runs after the view model's selection has changed. Because the styling compares against
      /// the view model's selection, the old point gets the plain style and the new one the
      /// selected style.
      /// </summary>
      private void SelectTideOffset(TideOffsetPoint tideOffsetPoint)
      {
         // reset prev selected point
         if (_selectedTideOffsetPoint != null)
         {
            ContainerSetSelectedTideOffset(_selectedTideOffsetPoint);
         }

         // set newly selection point
         _selectedTideOffsetPoint = tideOffsetPoint;

         ContainerSetSelectedTideOffset(tideOffsetPoint);
      }

      /// <summary>
      /// Restyles only the first ellipse whose Tag matches by ==; a point with no ellipse on the
      /// canvas is silently skipped.
      /// </summary>
      private void ContainerSetSelectedTideOffset(TideOffsetPoint tideOffsetPoint)
      {
         foreach (UIElement element in plotCanvas.Children)
         {
            if (element is Ellipse ellipse)
            {
               if ((ellipse).Tag is TideOffsetPoint container_tideOffsetPoint && container_tideOffsetPoint == tideOffsetPoint)
               {
                  SetTidePointEllipseInitialProperties((Ellipse)element);
                  return;
               }
            }
         }
      }

      #endregion

      private void Main_MouseMove(object sender, MouseEventArgs e)
      {
         var _point = e.GetPosition(plotCanvas);
         MoveMouseMoveLine(_point.X);
      }
      /// <summary>
      /// Inverts TimestampToPixelX. With width 600 and a 12-hour span, x=150 gives 150 /
      /// (600/43200) = 10800 s, so 3 hours after start. The cursor fields must already exist, so
      /// Main_MouseEnter has to run first.
      /// </summary>
      private void MoveMouseMoveLine(double x)
      {
         if (_viewModel != null)
         {
            if (_viewModel.StartTime != null && _viewModel.EndTime != null)
            {
               var pixelPerSecond = plotCanvas.ActualWidth / (_viewModel.EndTime.Value - _viewModel.StartTime.Value).TotalSeconds;
               var timestamp = _viewModel.StartTime.Value.AddSeconds(x / pixelPerSecond);
               
               // The view model supplies the tide value at the pointer's time; it goes through the
               // same FormatDepthValue conversion as the curve, so the horizontal line lands on
               // the curve.
               var timestampOffset = _viewModel.OffsetAtTime(timestamp);

               _mouseMoveCursorLine.X1 = 0;
               _mouseMoveCursorLine.X2 = plotCanvas.ActualWidth;
               _mouseMoveCursorLine.Y1 = ValueToPixelY(DepthUnitConverter.FormatDepthValue(timestampOffset, null));
               _mouseMoveCursorLine.Y2 = _mouseMoveCursorLine.Y1;

               Canvas.SetLeft(_mouseMoveCursorLabel, 0);
               // Moving up half the label's 20 px height centres the depth label on the horizontal
               // line.
               Canvas.SetTop(_mouseMoveCursorLabel, _mouseMoveCursorLine.Y2 - 10);
               _mouseMoveCursorLabel.Content = DepthUnitConverter.FormatDepth(timestampOffset, null, true);

               var xLabelOffset = x;
               // Keeps the time label inside the plot by flipping it left of the pointer near the
               // right edge. With width 600 and a 50 px label, any x from 550 upward shifts it
               // left by 50.
               if (xLabelOffset >= plotCanvas.ActualWidth - _mouseMoveCursorLabel.ActualWidth)
               {
                  xLabelOffset -= _mouseMoveCursorLabel.ActualWidth;
               }

               Canvas.SetLeft(_mouseMoveCursorLabelT, xLabelOffset);
               Canvas.SetBottom(_mouseMoveCursorLabelT, 0);
               _mouseMoveCursorLabelT.Content = DepthUnitConverter.ToDisplayTime(timestamp, _viewModel.TimeZone).ToLongTimeString();

               _mouseMoveCursorLineV.X1 = x;
               _mouseMoveCursorLineV.X2 = _mouseMoveCursorLineV.X1;
               _mouseMoveCursorLineV.Y1 = 0;
               _mouseMoveCursorLineV.Y2 = plotCanvas.ActualHeight;
            }
         }
      }

      /// <summary>
      /// Takes the four cursor elements off the plot; the next Main_MouseEnter creates new ones.
      /// </summary>
      private void Main_MouseLeave(object sender, MouseEventArgs e)
      {
         plotCanvas.Children.Remove(_mouseMoveCursorLine);
         plotCanvas.Children.Remove(_mouseMoveCursorLineV);
         plotCanvas.Children.Remove(_mouseMoveCursorLabel);
         plotCanvas.Children.Remove(_mouseMoveCursorLabelT);
      }

      /// <summary>
      /// Cursor parts are not hit-testable, so they never catch clicks or hover meant for the point
      /// ellipses beneath them.
      /// </summary>
      private Line GenCursorLine()
      {
         return new Line
         {
            Stroke = Brushes.DarkGray,
            StrokeThickness = 2,
            StrokeDashArray = _dashArray,
            IsHitTestVisible = false,
         };
      }

      private Label GenCursorLabel()
      {
         return new Label
         {
            Width = 50,
            Height = 20,
            Background = Brushes.LightGray,
            Opacity = .7,
            BorderThickness = new Thickness(1),
            BorderBrush = Brushes.DarkGray,
            Padding = new Thickness(0),
            FontFamily = new FontFamily("Cascadia Mono"),
            FontSize = 12,
            IsHitTestVisible = false,

         };
      }

      /// <summary>
      /// Creates new cursor elements each time the pointer enters and positions them before adding
      /// them, so they first appear at the pointer's position.
      /// </summary>
      private void Main_MouseEnter(object sender, MouseEventArgs e)
      {
         _mouseMoveCursorLine = GenCursorLine();
         _mouseMoveCursorLineV = GenCursorLine();

         _mouseMoveCursorLabel = GenCursorLabel();
         _mouseMoveCursorLabel.HorizontalContentAlignment = HorizontalAlignment.Right;
         _mouseMoveCursorLabel.VerticalContentAlignment = VerticalAlignment.Center;

         _mouseMoveCursorLabelT = GenCursorLabel();
         _mouseMoveCursorLabelT.HorizontalContentAlignment = HorizontalAlignment.Center;
         _mouseMoveCursorLabelT.VerticalContentAlignment = VerticalAlignment.Center;

         var pos = e.GetPosition(plotCanvas);
         MoveMouseMoveLine(pos.X);

         plotCanvas.Children.Add(_mouseMoveCursorLine);
         plotCanvas.Children.Add(_mouseMoveCursorLineV);
         plotCanvas.Children.Add(_mouseMoveCursorLabel);
         plotCanvas.Children.Add(_mouseMoveCursorLabelT);


      }
   }
}
