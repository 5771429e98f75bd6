/*
 * Draws map-export decorations into a drawing context: a distance scale bar whose length is
 * rounded up to whole major divisions, an image from the application's resources, and one gradient
 * legend per displayed depth palette. Positions start as pixel offsets, become longitude and
 * latitude through the extent-to-size ratio, and become screen points again through the
 * PanelControl passed to Render. Distances use the unit in SettingsStore.DistanceUnitsSetting,
 * metres or feet, and the step tables and conversion helpers keep the bar, ticks and labels in
 * that unit.
 */
using System.Collections.Generic;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using LorroZo.Models;
using Views;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using eDistanceUnitsSetting = LorroZo.Core.Geo.Display.eDistanceUnitsSetting;

    public sealed class ScaleBarRenderer : IVisualComponent
    {
        /// <summary>
        /// _size is the output size in pixels and _extent the area it covers; their ratio turns
        /// pixel offsets into degrees.
        /// </summary>
        private readonly Size _size;
        private readonly GeographicExtent _extent;
        private readonly List<DepthScaleViewModel> _colormaps;
        /// <summary>
        /// Caps the bar's first trial width in pixels; the final bar can be longer because its
        /// length is rounded up to whole major divisions.
        /// </summary>
        private const double maxBarLength = 350;
        /// <summary>
        /// Divided by ten in Render, this gives the 15-pixel spacing that the minor tick step is
        /// rounded up from.
        /// </summary>
        private const double legendLength = 150;
        private Brush _backgroundBrush;
        private Pen borderPen;
        private Brush brush;
        /// <summary>
        /// Candidate minor tick steps per unit, in metres for Metric and in feet for English,
        /// sorted ascending so NextStep can take the first larger entry.
        /// </summary>
        private static Dictionary<eDistanceUnitsSetting, double[]> steps;

        public ScaleBarRenderer(Size size, GeographicExtent extent, List<DepthScaleViewModel> palettes)
        {
            _size = size;
            _extent = extent;
            _backgroundBrush = new SolidColorBrush(Colors.White);
            _colormaps = palettes;
            brush = new SolidColorBrush(Color.FromRgb(0, 46, 110));
            borderPen = new Pen(brush, 2);
        }

        static ScaleBarRenderer()
        {
            steps = new Dictionary<eDistanceUnitsSetting, double[]>();
            steps[eDistanceUnitsSetting.Metric] = new double[] { 1, 2, 5, 10, 20, 50, 100, 200, 500, 1000, 2000, 5000, 10000, 20000, 50000, 100000, 200000, 500000, 1000000, 2000000, 5000000 };
            steps[eDistanceUnitsSetting.English] = new double[] { 1, 2, 5, 10, 20, 50, 100, 250, 500, 1056, 2112, 2640, 5280, 10560, 26400, 52800, 264000, 528000 };
        }

        /// <summary>
        /// For English the value is divided by 0.3048, so 1000 m becomes about 3280.8 ft; Metric
        /// leaves it unchanged.
        /// </summary>
        private static double MetresToLocalUnits(double value)
        {
            if (SettingsStore.DistanceUnitsSetting == eDistanceUnitsSetting.Metric)
                return value;
            else
                return value / 0.3048;

        }
        /// <summary>
        /// Inverse of MetresToLocalUnits, needed because the geodesic helper in Render takes
        /// metres.
        /// </summary>
        private static double LocalToMetres(double value)
        {
            if (SettingsStore.DistanceUnitsSetting == eDistanceUnitsSetting.Metric)
                return value;
            else
                return value * 0.3048;
        }

        /// <summary>
        /// Returns the first entry strictly greater than step for the current unit: in the metric
        /// table 3.7 gives 5 and 5 gives 10, and a step past the largest entry gets that largest
        /// entry.
        /// </summary>
        private static double NextStep(double step)
        {
            foreach (var candidate in steps[SettingsStore.DistanceUnitsSetting])
            {
                if (candidate > step)
                    return candidate;
            }
            return steps[SettingsStore.DistanceUnitsSetting][steps[SettingsStore.DistanceUnitsSetting].Length - 1];
        }

        /// <summary>
        /// Drops trailing characters one at a time until the text, measured in bold Arial at size
        /// 14, fits maxwidth. If not even one character fits, that first character is still
        /// returned; an empty s or a non-positive maxwidth gives an empty string.
        /// </summary>
        public string FitTextToWidth(string s, double maxwidth)
        {
            if (maxwidth <= 0)
                return string.Empty; 
            int length = s.Length;
            var str = string.Empty;
            while (length > 0)
            {
                str = s.Substring(0, length);
                var t = new FormattedText(str, System.Globalization.CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface(new FontFamily("arial"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 14, brush);
                if (t.Width <= maxwidth)
                    break;
                length--;
            }
            return str;
        }



        /// <summary>
        /// Metric example with a 1600-pixel-wide output: the trial bar is min(350, 200) = 200 px;
        /// if it spans 2000 m, metresPerPixel is 10, idealStep is 150 and NextStep gives 200, so
        /// major divisions are 1000 m and the bar widens to (1 + 2) × 1000 = 3000 m, about 300 px,
        /// with a minor tick every 20 px.
        /// </summary>
        public override void Render(App.Commands.PanelControl mapBuilder)
        {
            const double x = 250;
            const double y = 100;
            // The bar starts 250 px east of the extent's west edge and 100 px north of its south
            // edge, both converted to degrees.
            var lowerLeftCoordinate = _extent.MinLongitude + x / _size.Width * _extent.Width;
            var lowerLeftY = _extent.MinLatitude + y / _size.Height * _extent.Height;
            var origin = mapBuilder.GeoToScreen(lowerLeftCoordinate, lowerLeftY).Value;

            var barWidth2In = Math.Min(maxBarLength, _size.Width / 8.0);

            using (var drawingContext = RenderOpen())
            {

                Point barPoint2 = new Point(origin.X + barWidth2In, origin.Y);

                var pwidth = barPoint2.X - origin.X;
                var p0 = mapBuilder.ScreenToGeo(origin).Value;
                var p1 = mapBuilder.ScreenToGeo(barPoint2).Value;
                // Despite its name, this value is in local units, so it holds feet when the
                // setting is English.
                var metres = MetresToLocalUnits(DistanceCalculations.distance_point_to_point_metres(p0.Y, p0.X, p1.Y, p1.X));
                var metresPerPixel = metres / pwidth;

                var idealStep = metresPerPixel * legendLength / 10;

                var idealStep2 = NextStep(idealStep);
                var idealBarSplitDistance = idealStep2 * 5;
                // Smallest whole multiple of the major division strictly greater than the trial
                // distance; the cast truncates, so an exact multiple still gains one more
                // division.
                var idealBarSplitWidth = (1 + (int)(metres / idealBarSplitDistance)) * idealBarSplitDistance;
                // The rounded length goes back to metres, is walked east along the start latitude
                // and is projected to the screen to find the bar's real end.
                var longitude = DistanceCalculations.longitude_at_distance_from_origin_metres(new LorroZo.Core.Geo.Geometry.Point(p0.Y, p0.X), LocalToMetres(idealBarSplitWidth));
                barPoint2 = mapBuilder.GeoToScreen(longitude, p0.Y).Value;

                pwidth = barPoint2.X - origin.X;
                var scaleStep2 = idealStep2 / metresPerPixel;
                Rect rect = new Rect(origin, new Size(barPoint2.X - origin.X, 40));
                drawingContext.DrawRectangle(_backgroundBrush, borderPen, rect);

                string distance = string.Empty;
                double localscale = 1;
                // Metric steps of 200 and above are labelled in km, and English steps above 500 ft
                // in miles of 5280 ft; otherwise the raw unit is kept with localscale 1.
                if (SettingsStore.DistanceUnitsSetting == eDistanceUnitsSetting.Metric)
                {
                    distance = idealStep2 >= 200 ? "km" : "m";
                    localscale = idealStep2 >= 200 ? 1000 : 1;
                }
                else
                {
                    if (idealStep2 > 500)
                    {
                        localscale = 5280;
                        distance = "mi";
                    }
                    else
                    {
                        distance = "ft";
                    }
                }
                // Total bar length in the label unit, so 3000 m with localscale 1000 gives "3 km",
                // clipped to the bar's width less the 7 px left inset.
                distance = string.Format("{0} {1}", idealBarSplitWidth / localscale, distance);
                distance = FitTextToWidth(distance, (pwidth) - 7);
                var maxString = new FormattedText(distance, System.Globalization.CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface(new FontFamily("arial"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 12, brush);
                var max1 = new Point(rect.Left + 7, rect.Bottom - 20);

                drawingContext.DrawText(maxString, max1);

                // Ticks stop short of the right border, so the bar's end gets none; every fifth
                // tick is longer and labelled, giving "1" and "2" at j = 5 and 10 for 200 m steps
                // shown in km.
                for (int j = 1; j * scaleStep2 < pwidth - 1; j++)
                {
                    double xj = origin.X + j * scaleStep2;

                    if (j % 5 == 0)
                    {
                        drawingContext.DrawLine(borderPen, new Point(xj, origin.Y), new Point(xj, origin.Y + 7));
                        var str = (j * idealStep2 / localscale).ToString();
                        var textMeasured = new FormattedText(str, System.Globalization.CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface(new FontFamily("arial"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 12.9,brush);
                        var w = textMeasured.Width / 2;

                        // A label that would overrun the bar's right edge is cut to the number of
                        // characters that fit, estimated from its average character width.
                        if (textMeasured.Width+(xj-w) > rect.Right)
                        {
                            var charW = textMeasured.Width/str.Length;
                            var charCount = (int)((rect.Right - (xj - w))/charW);
                            textMeasured = new FormattedText(str.Substring(0,charCount), System.Globalization.CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight,new Typeface(new FontFamily("arial"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 12.9, brush);

                        }
                        drawingContext.DrawText(textMeasured, new Point(xj-w, origin.Y + 10));
                    }
                    else
                    {
                        drawingContext.DrawLine(borderPen, new Point(xj, origin.Y), new Point(xj, origin.Y + 5));
                    }
                  
                }

                // The image sits 50 px from the west edge and 200 px above the south edge and is
                // drawn at 150 by 150 px.
                lowerLeftCoordinate = _extent.MinLongitude + 50/ _size.Width * _extent.Width;

                lowerLeftY = _extent.MinLatitude  + 200/ _size.Height* _extent.Height;
                origin = mapBuilder.GeoToScreen(lowerLeftCoordinate, lowerLeftY).Value;
               var imgsource = new BitmapImage(new Uri("LorroZo;component/Resources/ExportMap/Banana2.png", UriKind.Relative));
              
                var image1Size = 150;
                drawingContext.DrawImage(imgsource, new Rect(origin, new Size(image1Size, image1Size)));

                // Legends sit 50 px in from the east edge and take the scale bar's final width
                // pwidth.
                lowerLeftCoordinate = _extent.MaxLongitude - (50 + pwidth)/ _size.Width * _extent.Width;

                lowerLeftY = _extent.MinLatitude  + 100/ _size.Height* _extent.Height;
                origin = mapBuilder.GeoToScreen(lowerLeftCoordinate, lowerLeftY).Value;
                var i = 0;
                foreach (var palette in _colormaps)
                {
                    // Hidden palettes are skipped before i is incremented, so displayed legends
                    // stack without gaps, each 75 px above the last.
                    if (palette.Display == false) continue;

                    var pt = new Point(origin.X, origin.Y - 20 - 75 * (i++));
                    Size gradientSize = new Size(pwidth, 40);
                    Size boundSize = new Size(pwidth, 60);
                    Rect annotateRect = new Rect(new Point(origin.X, pt.Y), gradientSize);

                    Rect boundsRect = new Rect(new Point(origin.X, pt.Y), boundSize);
                    drawingContext.DrawRectangle(Brushes.White, borderPen, boundsRect);

                    // Mirrors the gradient about the box centre so the brush runs right to left;
                    // Pop removes the mirror before the text is drawn.
                    drawingContext.PushTransform(new ScaleTransform(-1, 1)
                    {
                        CenterX = boundsRect.Left + boundsRect.Width / 2,
                        CenterY = boundsRect.Y + boundsRect.Height / 2

                    });
                    drawingContext.DrawRectangle(palette?.SelectedPalette.GradientBrush, null, annotateRect);

                    drawingContext.Pop();
                    var mintxt = new FormattedText(palette.MinScaleDepthString, System.Globalization.CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface(new FontFamily("arial"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 12.9,brush);
                    var maxtxt = new FormattedText(palette.MaxScaleDepthString, System.Globalization.CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface(new FontFamily("arial"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 12.9,brush);
                    var deptxt = new FormattedText(palette.DepthScaleLegend, System.Globalization.CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface(new FontFamily("arial"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 12.9,brush);
                    drawingContext.DrawRectangle(null, borderPen, boundsRect);

                    // Minimum depth goes at the left, maximum at the right and the legend caption
                    // in the centre, all 3 px below the gradient.
                    drawingContext.DrawText(mintxt, new Point(origin.X + 5, pt.Y + gradientSize.Height + 3));
                    drawingContext.DrawText(maxtxt, new Point(origin.X + pwidth - maxtxt.Width - 5, pt.Y + gradientSize.Height + 3));

                    drawingContext.DrawText(deptxt, new Point(origin.X + pwidth / 2 - deptxt.Width / 2, pt.Y + gradientSize.Height + 3));


                }
            }
        }
    }
