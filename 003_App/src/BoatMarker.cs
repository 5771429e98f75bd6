/*
 * Draws a boat symbol at a tracked vehicle's geographic position, turned by a heading rotation,
 * with an optional arrow under the image. The static constructor builds the brushes, pens, arrow
 * geometry and image brush once, and freezes them for all instances. Each Render converts the
 * position to a screen point, moves the one reused TranslateTransform there, pushes it and then
 * the rotation, draws, and pops both. If the position has no screen point, nothing is drawn.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Views;

public sealed class BoatMarker : IVisualComponent
{
    /// <summary>
    /// These static resources are frozen in the static constructor, so every instance shares them
    /// and none can be changed afterwards.
    /// </summary>
    private static Brush fill;
    private static Pen stroke;
    private static PathGeometry geometry;
    private static Pen arrowStroke;
    private static Brush arrowFill;
    private static ImageBrush imageBrush;
    private VehiclePositionTracker symbolPosition;
    private RotateTransform rotateTransform;
    private TranslateTransform lastTranslate;

    static BoatMarker()
    {
        arrowStroke = new Pen() {Brush = Brushes.Gray, Thickness = 1};
        arrowStroke.LineJoin = PenLineJoin.Miter;
        arrowStroke.Freeze();

        arrowFill = new SolidColorBrush(Colors.Lime);
        arrowFill.Opacity = 0.5;
        arrowFill.Freeze();

        var width = 10;
        var height = 26;
        var scale = 150;

        // With width 10, height 26 and scale 150 the closed outline runs from (-5,25) up to
        // (-5,-125), out to (-13,-125), to the tip at (0,-175), back through (13,-125) and
        // (5,-125), and down to (5,25). That gives a shaft 10 wide and a head 26 wide, pointing
        // toward negative y in local coordinates.
        var start = new Point(-width / 2, 25);
        LineSegment[] segments =
        {
            new LineSegment(new Point(-width / 2, 25-(scale)), true),
            new LineSegment(new Point(-height / 2, 25-(scale)), true),
            new LineSegment(new Point(0, 25-(50 + scale)), true),
            new LineSegment(new Point(height / 2, 25-(scale)), true),
            new LineSegment(new Point(width / 2, 25-(scale)), true),
            new LineSegment(new Point(width / 2, 25), true)
        };
        var arrow = new PathFigure(start, segments, true);
        geometry = new PathGeometry(new[] { arrow });
        geometry.Freeze();

        imageBrush = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/Boat.png")));
        imageBrush.Opacity = 1;
        imageBrush.Freeze();

        fill = new SolidColorBrush(Colors.LightGreen);
        fill.Opacity = 0.7;
        fill.Freeze();

        stroke = new Pen(Brushes.DarkGreen, 2);
        stroke.LineJoin = PenLineJoin.Round;
        stroke.Freeze();
    }

    public BoatMarker(VehiclePositionTracker symbolPosition, RotateTransform transform)
    {
        SetBoatPosition(symbolPosition);
        lastTranslate = new TranslateTransform();
        // A null transform falls back to the heading panel's shared boat rotation.
        rotateTransform = transform ?? HeadingPanel.GetInstance().BoatRotateTransform;
    }

    public VehiclePositionTracker GetBoatPosition()
    {
        return symbolPosition;
    }

    private void SetBoatPosition(VehiclePositionTracker value)
    {
        symbolPosition = value;
    }

    public override void Render(App.Commands.PanelControl bounds)
    {
        var start = bounds.GeoToScreen(GetBoatPosition().Longitude, GetBoatPosition().Latitude);
        if (start.HasValue)
        {
            var dc = RenderOpen();
            var x = start.Value.X;
            var y = start.Value.Y;
            // The same TranslateTransform is moved on every render instead of a new one being
            // made.
            lastTranslate.X = x;
            lastTranslate.Y = y;
            // The translation is pushed before the rotation, so the rotation turns the symbol
            // about the boat's own point. The two Pop calls below undo the two pushes.
            dc.PushTransform(lastTranslate);

            dc.PushTransform(rotateTransform ?? HeadingPanel.GetInstance().BoatRotateTransform);
            if (symbolPosition.ShowArrow)
            {
                dc.DrawGeometry(arrowFill, arrowStroke, geometry);
            }
            // The image fills a 50 by 50 square centred on the local origin, so it sits on the
            // translated point.
            dc.DrawRectangle(imageBrush, null, new Rect(new Point(-25,-25), new Size(50,50)));
            dc.Pop();
            dc.Pop();
            dc.Close();
        }
    }
}
