/*
 * Draws a drag-selection box over a sonar track view: a translucent white fill with a dashed gray
 * outline, overlaid with a faint, uniformly stretched image. Callers create it at the drag start,
 * update the end with SetEndPoint, and call Render3 to redraw.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

public sealed class SelectionRectangle : VisualAssetBase
{
    private static readonly Brush fBrush;

    private static readonly ImageBrush fMarqueePointIconBrush;

    private static readonly Pen fMarqueePen;

    private Point fEndPoint;

    private Point fStartPoint;

    /// <summary>
    /// The brushes and pen are built once, shared by all instances and frozen, which makes them
    /// immutable and usable from any thread.
    /// </summary>
    static SelectionRectangle()
    {
        fBrush = new SolidColorBrush(Colors.White);
        fBrush.Opacity = 0.3;
        fBrush.Freeze();
        SolidColorBrush solidColorBrush = new SolidColorBrush(Colors.Gray);
        solidColorBrush.Opacity = 0.7;
        solidColorBrush.Freeze();
        fMarqueePen = new Pen(solidColorBrush, 1);
        fMarqueePen.DashStyle = DashStyles.Dash;
        fMarqueePen.Freeze();
        fMarqueePointIconBrush = new ImageBrush(new BitmapImage(new System.Uri(StringTable.Lookup(303895187))));
        fMarqueePointIconBrush.Opacity = 0.3;
        fMarqueePointIconBrush.Stretch = Stretch.Uniform;
        RenderOptions.SetCachingHint(fMarqueePointIconBrush, CachingHint.Cache);
        fMarqueePointIconBrush.Freeze();
    }

    public SelectionRectangle(SonarTrackControl fixViewModel, Point startPoint) : base(fixViewModel)
    {
        fStartPoint = startPoint;
        fEndPoint = fStartPoint;
    }

    public void SetEndPoint(Point value)
    {
        fEndPoint = value;
    }

    public override void Render3()
    {
        DrawingContext drawingContext = RenderOpen();
        // Both corners go through Host.FindScreenPoint with X truncated to int; a Rect built from
        // two points spans them in any drag direction.
        Rect rectangle = new Rect(Host.FindScreenPoint((int)fStartPoint.X, fStartPoint.Y).Value, Host.FindScreenPoint((int)fEndPoint.X, fEndPoint.Y).Value);
        drawingContext.DrawRectangle(fBrush, fMarqueePen, rectangle);
        drawingContext.DrawRectangle(fMarqueePointIconBrush, null, rectangle);
        drawingContext.Close();
    }
}
