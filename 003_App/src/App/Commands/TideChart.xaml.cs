/*
 * Draws a tide chart from a TideChartViewModel onto WPF canvases: a shaded tracking band, a depth
 * grid with labels on ChartY, a time grid with labels on timeAxisCanvas, a polyline through the
 * tide points, and clickable point markers. RenderControl clears and rebuilds all of it on every
 * DataContext change, on most view-model property changes and on each OnRender pass. PrepareTime
 * must run before any drawing, because it sets the grid step and the padded depth range that GetY
 * and DrawGridY read. A change of SelectedTideOffsetPoint only restyles the old and new markers in
 * place. The enterCanvas, moveCanvas and leaveCanvas handlers add, move and remove a dashed
 * crosshair with two labels that show the interpolated depth and local time under the cursor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using LorroZo;
using LorroZo.Models;

namespace App.Commands
{
    public sealed partial class TideChartControl : UserControl
    {
        /// <summary>
        /// View model this control is subscribed to, kept so its PropertyChanged handler can be
        /// detached when the DataContext is replaced.
        /// </summary>
        private TideChartViewModel _dataContext;
        /// <summary>
        /// Dash pattern of 5 units drawn and 2 units blank, shared by every crosshair line.
        /// </summary>
        private static DoubleCollection _silverDash = new DoubleCollection(new List<double> { 5, 2 });
        private DateTimeOffset _startTime;
        private DateTimeOffset _endTime;
        private TimeSpan _timeSpan;
        /// <summary>
        /// Padded display-depth range and grid step, all written by PrepareTime; GetY maps
        /// _mintidevalue to the canvas bottom and _maxtideValue to its top.
        /// </summary>
        private double _maxtideValue;
        private double _mintidevalue;
        private double _step ;

        /// <summary>
        /// Half-opaque red used to fill unselected tide markers.
        /// </summary>
        private static SolidColorBrush tideLineFillBrush = new SolidColorBrush
        {
            Color = Colors.Red,
            Opacity = 0.5
        };

        /// <summary>
        /// Fully opaque red used to fill the selected tide marker.
        /// </summary>
        private static SolidColorBrush tideLinePointSelectedBrush = new SolidColorBrush
        {
            Color = Colors.Red,
            Opacity = 1
        };

        static TideChartControl()
        {
            // Frozen brushes cannot be modified, which lets every instance of the control share
            // these static brushes.
            tideLinePointSelectedBrush.Freeze();
            tideLineFillBrush.Freeze();
        }

        public TideChartControl()
        {
            InitializeComponent();

            // The handler is detached from the old view model before the new one is attached, so
            // only one model drives the drawing. A new DataContext that is not a
            // TideChartViewModel leaves _dataContext null, and nothing is redrawn.
            DataContextChanged += (s, e) =>
            {
                if (_dataContext != null)
                {
                    _dataContext.PropertyChanged -= dataContext_PropertyChanged;
                }
                _dataContext = e.NewValue as TideChartViewModel;
                if (_dataContext != null)
                {
                    _dataContext.PropertyChanged += dataContext_PropertyChanged;
                    RenderControl();
                }
            };
        }


        /// <summary>
        /// A selection change restyles only two markers and does not rebuild the chart. TimeZone
        /// and every other property name lead to a full redraw.
        /// </summary>
        private void dataContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TimeZone" )
            {
                RenderControl();
            }
            else if (e.PropertyName == "SelectedTideOffsetPoint")
            {
                // A null selection is ignored, so the previously highlighted marker keeps its
                // selected style.
                if(_dataContext.SelectedTideOffsetPoint!=null)
                    HighlightTidePoint(_dataContext.SelectedTideOffsetPoint);
            }
            else
            {
                RenderControl();
            }
        }

        /// <summary>
        /// Chooses a grid step from the display-depth span and pads the range by two steps on each
        /// side. For example, max 3.2 and min 0.4 give a span of 2.8 and a step of 0.5. The max
        /// becomes Math.Round(6.4)*0.5+1.0 = 4.0, and the min becomes Math.Round(0.8)*0.5-1.0 =
        /// -0.5. If either time is null, every field keeps its previous value.
        /// </summary>
        private void PrepareTime()
        {
            if (_dataContext.StartTime != null && _dataContext.EndTime != null)
            {
                _startTime = _dataContext.StartTime.Value;
                _endTime = _dataContext.EndTime.Value;
                _timeSpan = new TimeSpan(3,0,0);
                var sz = DepthUnitsHelper.ToDisplayDepth(_dataContext.MaxTideValue, eDepthUnitsSetting.Undefined) - DepthUnitsHelper.ToDisplayDepth(_dataContext.MinTideValue, eDepthUnitsSetting.Undefined);
                if (sz <= 1)
                    _step = 0.1;
                else if (sz <= 5)
                    _step = 0.5;
                else if (sz <= 8)
                    _step = 1;
                else if (sz <= 15)
                    _step = 2;
                else
                    _step = 5;

                _maxtideValue = Math.Round(DepthUnitsHelper.ToDisplayDepth(_dataContext.MaxTideValue, eDepthUnitsSetting.Undefined) / _step) * _step + 2 * _step;
                _mintidevalue = Math.Round(DepthUnitsHelper.ToDisplayDepth(_dataContext.MinTideValue, eDepthUnitsSetting.Undefined) / _step) * _step - 2 * _step;
            }
        }


        /// <summary>
        /// Linear map with the axis inverted, because canvas Y grows downward. With the range -0.5
        /// to 4.0 and a height of 180, the value 1.75 gives 180 - 180/4.5*2.25 = 90. A zero-width
        /// range returns 0 instead of dividing by zero.
        /// </summary>
        private double GetY(double tideValue)
        {
            if (_maxtideValue != _mintidevalue)
                return plotCanvas.RenderSize.Height - plotCanvas.RenderSize.Height /
                    (_maxtideValue - _mintidevalue) * (tideValue - _mintidevalue);
            else
                return 0;
        }

        /// <summary>
        /// Scales the seconds elapsed since StartTime by pixels per second. A time before StartTime
        /// gives a negative X, and a time after EndTime gives an X past the width; DrawTideLine
        /// clips both cases. An empty or reversed time range returns 0.
        /// </summary>
        private double GetX(DateTimeOffset timeMarker)
        {
            if (_dataContext.EndTime != null && _dataContext.StartTime != null && _dataContext.StartTime.Value < _dataContext.EndTime.Value)
            {
                return ((timeMarker - _dataContext.StartTime.Value).TotalSeconds * (plotCanvas.RenderSize.Width / ( _dataContext.EndTime.Value - _dataContext.StartTime.Value).TotalSeconds));
            }
            return 0;
        }



        /// <summary>
        /// Common style for the depth-axis and time-axis labels.
        /// </summary>
        private Label CreateChartLabel()
        {
            var l = new Label();
            l.Height = 20;
            l.FontFamily = new FontFamily("Tahoma");
            l.FontSize = 12.0;
            l.Foreground = Brushes.DarkGray;
            l.Background = Brushes.Transparent;
            l.BorderThickness = new Thickness(1);
            l.Padding = new Thickness(0);

            return l;
        }

        /// <summary>
        /// Common style for the grid lines. SnapsToDevicePixels keeps the 1-pixel lines sharp.
        /// </summary>
        private Line CreateChartLine()
        {
            var l = new Line();
            l.Stroke = Brushes.DarkGray;
            l.StrokeThickness = 1;
            l.Fill = Brushes.Transparent;
            l.SnapsToDevicePixels = true;
            return l;
        }


        /// <summary>
        /// Draws one label and one horizontal line for each step, starting at the padded minimum.
        /// With the range -0.5 to 4.0 and step 0.5, count is 9, so values -0.5 to 3.5 are drawn and
        /// the top value is not. When a step band is shorter than 20 px, only odd indexes are
        /// drawn, which halves the number of labels.
        /// </summary>
        private void DrawGridY()
        {
            var count = (_maxtideValue - _mintidevalue) / (_step);
            for (int i = 0; i < count; i++)
            {
                var val = _mintidevalue + i * _step;
                if (plotCanvas.ActualHeight / count < 20 && i % 2 != 1) continue;
                var label = CreateChartLabel();
                
                label.Content = DepthUnitsHelper.FormatDepthForDisplay(DepthUnitsHelper.ParseDepth(val, eDepthUnitsSetting.Undefined), true, eDepthUnitsSetting.Undefined);
                label.Width = 50;
                label.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                label.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                Canvas.SetRight(label, 0);
                // Subtracting the label height of 20 puts the label's bottom edge on its grid
                // line.
                Canvas.SetTop(label, GetY(val)-20);
                ChartY.Children.Add(label);

                var line = CreateChartLine();
                line.X1 = 0;
                line.X2 = plotCanvas.ActualWidth;
                line.Y1 = GetY(val);
                line.Y2 = line.Y1;
                plotCanvas.Children.Add(line);
            }
        }

        /// <summary>
        /// Chooses the spacing in hours from the length of the range: 0.25 h under 4 h, up to 12 h
        /// for 48 h or more. A 10-hour range, for example, gives ticks every hour.
        /// </summary>
        private void DrawGridX()
        {
            if(_dataContext.StartTime != null && _dataContext.EndTime != null)
            {
            double divider = 1;
            if (( _dataContext.EndTime.Value - _dataContext.StartTime.Value).TotalHours < 4)
                divider = 0.25;
            else if (( _dataContext.EndTime.Value - _dataContext.StartTime.Value).TotalHours < 8)
                divider = 0.5;
            else if ((_dataContext.EndTime.Value - _dataContext.StartTime.Value).TotalHours < 16)
                divider = 1;
            else if ((_dataContext.EndTime.Value - _dataContext.StartTime.Value).TotalHours < 24)
                divider = 2;
            else if ((_dataContext.EndTime.Value - _dataContext.StartTime.Value).TotalHours < 48)
                divider = 6;
            else
                divider = 12;

            // Steps forward whole hours until the local hour is 0 or a multiple of the divider.
            // Minutes are kept, so with a divider of 2 a start at 13:30 gives a first tick at
            // 14:30. For a divider below 1, every integer hour passes the test, so no step is
            // taken.
            var tsMin = _dataContext.StartTime.Value;
            while(DepthUnitsHelper.ToLocalTime(tsMin, _dataContext.TimeZone).Hour != 0 && DepthUnitsHelper.ToLocalTime(tsMin, _dataContext.TimeZone).Hour % divider != 0)
            {
                tsMin = tsMin.AddHours(1);
            }

            // Same alignment as for tsMin, but stepping backward from EndTime.
            var tsMax = _dataContext.EndTime.Value;
            while(DepthUnitsHelper.ToLocalTime(tsMax, _dataContext.TimeZone).Hour != 0 && DepthUnitsHelper.ToLocalTime(tsMax, _dataContext.TimeZone).Hour % divider != 0)
            {
                tsMax = tsMax.AddHours(-1);
            }

            // count can be fractional, and the loop runs while i is below it. When the ticks are
            // closer than 40 px apart, only odd indexes are drawn.
            var count =  (tsMax - tsMin).TotalHours /  (divider);
            var ItemWidth = 40.0;
            for (int i = 0; i < count; i++)
            {
                var val = tsMin.AddHours(i * divider);
                 if (plotCanvas.ActualWidth / count < ItemWidth && i % 2 != 1) continue;
                var label = CreateChartLabel();
                label.Content = DepthUnitsHelper.ToLocalTime(val, _dataContext.TimeZone).ToShortTimeString();
                label.Width = ItemWidth;
                label.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                label.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                // Offsetting by the full ItemWidth puts the label's right edge on its grid line.
                Canvas.SetLeft(label, GetX(val) - ItemWidth);
                Canvas.SetTop(label, 0);
                timeAxisCanvas.Children.Add(label);

                var line = CreateChartLine();
                line.X1 = GetX(val);
                line.X2 = line.X1;
                line.Y1 = 0;
                line.Y2 = plotCanvas.ActualHeight;
                plotCanvas.Children.Add(line);
            }
            }
        }

        /// <summary>
        /// Shades the tracked interval in light gray over the full height. It is drawn before the
        /// grids and the tide line, so they paint on top of it. Nothing is drawn unless both track
        /// times are set.
        /// </summary>
        private void DrawTrackingTime()
        {
            if(_dataContext.TrackStartTime != null && _dataContext.TrackEndTime != null)
            {
            var r = new Rectangle()
            {
                Fill = Brushes.LightGray,
            };
            r.Width = GetX(_dataContext.TrackEndTime.Value) - GetX(_dataContext.TrackStartTime.Value);
            r.Height = plotCanvas.ActualHeight;
            Canvas.SetLeft(r, GetX(_dataContext.TrackStartTime.Value));
            Canvas.SetBottom(r, 0);
            plotCanvas.Children.Add(r);
            }
        }

        /// <summary>
        /// Children paint in the order they are added. Drawing the band, then the grids, then the
        /// line, then the markers keeps the markers on top, where they can receive mouse events.
        /// Clear also removes any crosshair elements that are on plotCanvas.
        /// </summary>
        private void RenderControl()
        {
            if (_dataContext != null)
            {
            plotCanvas.Children.Clear();
            timeAxisCanvas.Children.Clear();
            ChartY.Children.Clear();
            PrepareTime();
            DrawTrackingTime();
            DrawGridY();
            DrawGridX();
            if (_dataContext.TideOffsetPoints != null && _dataContext.TideOffsetPoints.Count > 0)
            {
                plotCanvas.Children.Add(DrawTideLine());
            }
            if (_dataContext.TideOffsetPoints != null && _dataContext.TideOffsetPoints.Count > 0)
            {
                foreach (var tidePoint in _dataContext.TideOffsetPoints)
                {
                    plotCanvas.Children.Add(DrawTidePoint(tidePoint));
                }
            }
            }
        }
        
        /// <summary>
        /// Linear interpolation of Y at x along the segment from p1 to p2. For example, p1 (-20,
        /// 100), p2 (80, 50) and x = 0 give percentToP1 = 0.2 and a result of 100 - 50*0.2 = 90.
        /// </summary>
        private double InterPolateY(Point p1, Point p2, double x)
        {
            double percentToP1 = (x - p1.X) / (p2.X - p1.X);
            var tmp = p1.Y + (p2.Y - p1.Y) * percentToP1;
            return tmp;
        }

        /// <summary>
        /// Converts the tide points to canvas coordinates and clips segments that cross the left or
        /// right edge, then returns the polyline. It returns null when there are no points, but
        /// RenderControl only calls it when points exist.
        /// </summary>
        private Polyline DrawTideLine()
        {
            if (_dataContext != null && _dataContext.TideOffsetPoints != null && _dataContext.TideOffsetPoints.Count > 0)
            {
                int i;
                var tideLine = new Polyline();
                tideLine.Name = "tideLine";
                tideLine.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 90, 136, 167));
                tideLine.StrokeThickness = 2;
                tideLine.Fill = Brushes.Transparent;
                tideLine.StrokeStartLineCap = PenLineCap.Round;
                tideLine.StrokeEndLineCap = PenLineCap.Round;
                tideLine.StrokeLineJoin = PenLineJoin.Round;
                tideLine.FillRule = FillRule.Nonzero;
                var Points = new List<Point>();
                foreach (var point in _dataContext.TideOffsetPoints)
                {
                    Points.Add(new Point()
                    {
                        X = GetX(point.Time),
                        Y = GetY(DepthUnitsHelper.ToDisplayDepth(point.Depth_cm, eDepthUnitsSetting.Undefined))
                    });
                }
                if (Points.Count == 1)
                {
                    // we need more than one point for our algorithm, so if we just have one, we'll just draw straight lines
                    // across our point.
                    var linePoints = new List<Point>();
                    linePoints.Add(new Point()
                    {
                        X = 0,
                        Y = Points[0].Y
                    });
                    linePoints.Add(new Point()
                    {
                        X = plotCanvas.RenderSize.Width,
                        Y = Points[0].Y
                    });
                    Points = linePoints;
                }
                else
                {

                    // A point left of the canvas that is followed by a point with positive X moves
                    // onto X = 0, at the Y where the segment crosses that edge. A point right of
                    // the canvas that follows a point inside moves onto the right edge in the same
                    // way. Points farther outside are left as they are. p holds the X before any
                    // change in this pass, so both edge tests use the original coordinate.
                    for (i = 0; i < Points.Count; i++)
                    {
                        Point p = Points[i];
                        if (p.X < 0)
                        {
                            if (i < Points.Count - 1)
                            {
                                Point p2 = Points[i + 1];
                                if (p2.X > 0)
                                {
                                    var y = InterPolateY(Points[i], Points[i + 1], 0);
                                    Points[i] = new Point()
                                    {
                                        X = 0, // we cannot have a negative X before starting...
                                        Y = y
                                    };
                                }
                            }
                            // this is the special case where our first time is before our 
                            // visible time range.
                            if (i == Points.Count - 1)
                            {
                                Points[i] = new Point()
                                {
                                    X = 0, // we cannot have a negative X before starting...
                                    Y = Points[i].Y
                                };
                                // The list has just grown, so the loop breaks here instead of
                                // visiting the appended point.
                                Points.Add(new Point()
                                {
                                    X = plotCanvas.RenderSize.Width,
                                    Y = Points[i].Y
                                });
                                break;
                            }

                        }
                        if (p.X > plotCanvas.RenderSize.Width)
                        {
                            if (i > 0)
                            {
                                Point p2 = Points[i - 1];
                                if (p2.X < plotCanvas.RenderSize.Width)
                                {
                                    var y = InterPolateY(Points[i - 1], Points[i], plotCanvas.RenderSize.Width);
                                    Points[i] = new Point()
                                    {
                                        X = plotCanvas.RenderSize.Width,
                                        Y = y
                                    };
                                }
                            }
                            // If the first point is already past the right edge, it is pinned at X
                            // = 0 and a flat copy is appended at the width. The appended point
                            // sits exactly at the width, so the right-edge test never moves it.
                            if (i == 0)
                            {
                                Points[i] = new Point()
                                {
                                    X = 0,
                                    Y = Points[i].Y
                                };
                                Points.Add(new Point()
                                {
                                    X = plotCanvas.RenderSize.Width,
                                    Y = Points[i].Y
                                });
                            }
                        }
                    }
                }
                // Copies the clipped points into the polyline.
                foreach (var p in Points)
                {
                    tideLine.Points.Add(p);
                }
                
                return tideLine;
            }
            else
            {
                return null;
            }
        }



        /// <summary>
        /// Creates a marker tagged with its TideOffsetPoint; the tag is how the selection and the
        /// hover code find the point again. Hovering enlarges the marker to 10 px and re-centres
        /// it. A selected 12 px marker therefore shrinks while hovered.
        /// </summary>
        private Ellipse DrawTidePoint(TideOffsetPoint tidePoint)
        {
            var e = new Ellipse()
            {
                Tag = tidePoint
            };
            DrawTideSelectPoint(e);
            
            e.MouseDown += new MouseButtonEventHandler(SelectPlannedTide);
            e.MouseEnter += (o, ea) => {
                (o as Ellipse).Width = 10;
                (o as Ellipse).Height = 10;
                var pointInside = (o as Ellipse).Tag as TideOffsetPoint;
                
                if (pointInside != null)
                {
                    Canvas.SetLeft((o as Ellipse), GetX(pointInside.Time) - 5 );
                    Canvas.SetTop((o as Ellipse),  GetY(DepthUnitsHelper.ToDisplayDepth(pointInside.Depth_cm, eDepthUnitsSetting.Undefined)) - 5 );
                }
            };
            // On leave, the marker is replaced with a fresh one from DrawTidePoint, which restores
            // its size and selection style. The new marker is appended last, so it paints above
            // the other children.
            e.MouseLeave += (o, t) =>
            {
                var pointInside = (o as Ellipse).Tag as TideOffsetPoint;
                if (pointInside != null)
                {
                    plotCanvas.Children.Remove((o as Ellipse));
                    plotCanvas.Children.Add(DrawTidePoint(pointInside));
                }
            };
            return e;
        }

        /// <summary>
        /// Styles a marker by comparing its tag with the current selection: 12 px with the opaque
        /// brush when selected, otherwise 6 px with the half-opaque brush. It is centred by
        /// subtracting half its size from the mapped X and Y. The tooltip shows the local time and
        /// the formatted depth.
        /// </summary>
        private void DrawTideSelectPoint(Ellipse e)
        {
            var i = (e.Tag as TideOffsetPoint);
            var size = _dataContext.SelectedTideOffsetPoint == i ? 12.0 : 6.0;
            e.Width = size;
            e.Height = size;
            e.Fill =_dataContext.SelectedTideOffsetPoint == i ?  tideLinePointSelectedBrush : tideLineFillBrush;
            e.ToolTip = string.Format("{0}, {1}", DepthUnitsHelper.ToLocalTime(i.Time, _dataContext.TimeZone).ToString("MM/dd/yyyy HH:mm:ss") , DepthUnitsHelper.FormatDepthForDisplay(i.Depth_cm, true,  eDepthUnitsSetting.Undefined));
            e.Tag = i;
            Canvas.SetLeft(e, GetX(i.Time) - (size / 2));
            Canvas.SetTop(e, GetY(DepthUnitsHelper.ToDisplayDepth(i.Depth_cm, eDepthUnitsSetting.Undefined)) - (size /2));
        }

        /// <summary>
        /// Restyles the previously highlighted marker first, so it can drop its selected look, then
        /// stores and restyles the new one. _oldTidOffsetPoint survives full redraws.
        /// </summary>
        private void HighlightTidePoint(TideOffsetPoint newTideOffsetPoint)
        {
            if (_oldTidOffsetPoint != null)
                DrawTidePointInPlace(_oldTidOffsetPoint);

            _oldTidOffsetPoint = newTideOffsetPoint;
            DrawTidePointInPlace(newTideOffsetPoint);
        }

        /// <summary>
        /// Restyles the first marker whose tag equals the given point. If no marker matches,
        /// nothing changes.
        /// </summary>
        private void DrawTidePointInPlace(TideOffsetPoint tideOffsetPoint)
        {
            foreach (var item in plotCanvas.Children)
            {
                if (item is Ellipse && (item as Ellipse).Tag as TideOffsetPoint == tideOffsetPoint)
                {
                    DrawTideSelectPoint(item as Ellipse);
                    break;
                }
            }
        }

        /// <summary>
        /// Writes the clicked point into the view model. Any notification it raises comes back
        /// through dataContext_PropertyChanged to update the highlight.
        /// </summary>
        private void SelectPlannedTide(object sender, MouseButtonEventArgs e)
        {
            var point = (sender as Ellipse).Tag as TideOffsetPoint;
            if (point != null)
                _dataContext.SelectedTideOffsetPoint = point;
        }

        /// <summary>
        /// Point last highlighted by HighlightTidePoint. The crosshair lines and labels below are
        /// created by enterCanvas and are null until the first mouse entry.
        /// </summary>
        private TideOffsetPoint _oldTidOffsetPoint;
        private Line VerticalLine;
        private Line HorizontalLine;
        private Label LeftValueLabel;
        private Label RightValueLabel;

        /// <summary>
        /// Rebuilds the whole chart on every render pass, so the grids use the current ActualWidth
        /// and ActualHeight.
        /// </summary>
        protected override void OnRender (DrawingContext dc)
        {
            if(_dataContext != null)
                RenderControl();

            base.OnRender (dc);
        }

        /// <summary>
        /// Converts the cursor's X back to a time and draws the depth at that time. For example,
        /// with a width of 600 and a 6-hour range, zoom is 600/21600 pixels per second, so pos 300
        /// maps to StartTime plus 3 h. VerticalLine is set across the full width at that depth's Y,
        /// and HorizontalLine is set over the full height at the cursor.
        /// </summary>
        private void RenderMousePosition(double pos)
        {
            if (_dataContext != null)
            {
            if (_dataContext.StartTime != null && _dataContext.EndTime != null)
            {   

            var zoom = plotCanvas.ActualWidth / (_dataContext.EndTime.Value - _dataContext.StartTime.Value).TotalSeconds;

            var time = _dataContext.StartTime.Value.AddSeconds(pos / zoom);
            var val = _dataContext.GetTideDepthAt(time);

            VerticalLine.X1 = 0;
            VerticalLine.X2 = plotCanvas.ActualWidth;
            VerticalLine.Y1 = GetY(DepthUnitsHelper.ToDisplayDepth(val, eDepthUnitsSetting.Undefined));
            VerticalLine.Y2 = VerticalLine.Y1;

            Canvas.SetLeft(LeftValueLabel, 0);
            Canvas.SetTop(LeftValueLabel, VerticalLine.Y2 - 10);
            LeftValueLabel.Content = DepthUnitsHelper.FormatDepthForDisplay(val, true, eDepthUnitsSetting.Undefined);


            // The time label starts at the cursor, but shifts left by the label width near the
            // right edge so it stays inside. With a width of 600 and labels 50 wide, pos 570 puts
            // it at 520.
            var ll = pos;
            if (ll >= plotCanvas.ActualWidth - LeftValueLabel.ActualWidth)
                ll = ll - LeftValueLabel.ActualWidth;
            Canvas.SetLeft(RightValueLabel, ll);
            Canvas.SetBottom(RightValueLabel, 0);
            RightValueLabel.Content = DepthUnitsHelper.ToLocalTime(time, _dataContext.TimeZone).ToLongTimeString();

            HorizontalLine.X1 = pos;
            HorizontalLine.X2 = HorizontalLine.X1;
            HorizontalLine.Y1 = 0;
            HorizontalLine.Y2 = plotCanvas.ActualHeight;
            }}

        }

        /// <summary>
        /// Dashed crosshair line. Making it invisible to hit testing lets mouse events reach the
        /// elements underneath.
        /// </summary>
        private Line CreateSelectionLine()
        {
            var l = new Line();
            l.Stroke = Brushes.DarkGray;
            l.StrokeThickness = 2;
            l.StrokeDashArray = _silverDash;
            l.IsHitTestVisible = false;
            return l;
        }

        /// <summary>
        /// Semi-transparent crosshair label, also invisible to hit testing.
        /// </summary>
        private Label CreateSelectionLabel()
        {
            var l = new Label();
            l.Width = 50;
            l.Height = 20;
            l.Background = Brushes.LightGray;
            l.Opacity =  0.7;
            l.BorderThickness = new Thickness(1);
            l.BorderBrush = Brushes.DarkGray;
            l.Padding = new Thickness(0);
            l.FontFamily = new FontFamily("Tahoma");
            l.FontSize = 12.0;
            l.IsHitTestVisible = false;
            return l;
        }
        
        /// <summary>
        /// Builds a new crosshair on every entry and positions it before adding it, so it appears
        /// at the cursor straight away.
        /// </summary>
        private void enterCanvas(object sender, MouseEventArgs e)
        {
            VerticalLine = CreateSelectionLine();
            HorizontalLine = CreateSelectionLine();
            LeftValueLabel = CreateSelectionLabel();
            LeftValueLabel.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
            LeftValueLabel.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            RightValueLabel = CreateSelectionLabel();
            
            RightValueLabel.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            RightValueLabel.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            RenderMousePosition(e.GetPosition(plotCanvas).X);
            plotCanvas.Children.Add(VerticalLine);
            plotCanvas.Children.Add(HorizontalLine);
            plotCanvas.Children.Add(LeftValueLabel);
            plotCanvas.Children.Add(RightValueLabel);
        }

        private void moveCanvas(object sender, MouseEventArgs e)
        {
            RenderMousePosition(e.GetPosition(plotCanvas).X);
        }

        /// <summary>
        /// Removes the four crosshair elements created by the last enterCanvas call.
        /// </summary>
        private void leaveCanvas(object sender, MouseEventArgs e)
        {
            plotCanvas.Children.Remove(VerticalLine);
            plotCanvas.Children.Remove(HorizontalLine);
            plotCanvas.Children.Remove(LeftValueLabel);
            plotCanvas.Children.Remove(RightValueLabel);
        }

    }
}
