/*
 * Draws the editing highlight for a polyline node. It puts a small yellow square on the node and
 * draws a translucent yellow line from the node to the mouse position. When the node has a next
 * node, a square is drawn there too, with a line from it to the mouse. Geographic positions are
 * converted to screen points, which may come back null, and rounded to whole pixels. The visual
 * cannot be moved.
 */
using System.Windows.Media;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;

public sealed class NodeHighlightVisual : DrawingVisualComponentAsset
{
    private readonly PolyLineNodeViewModel nodeViewModel;

    /// <summary>
    /// One shared pen, 5 pixels wide at 60% opacity. It is frozen in the static constructor so
    /// every instance can use it.
    /// </summary>
    private static readonly Pen highlightPen = new Pen(new SolidColorBrush(Colors.Yellow) { Opacity = 0.6 }, 5);
    static NodeHighlightVisual()
    {
        highlightPen.Freeze();
    }
    public NodeHighlightVisual(PolyLineNodeViewModel n) : base(n)
    {
        this.SetMovable(false);
        this.nodeViewModel = n;
    }

    public override void Render(App.Commands.PanelControl dc)
    {
        var nodePoint = dc.GeoToScreen(nodeViewModel.Node.Longitude, nodeViewModel.Node.Latitude);
        var mousePoint = dc.GeoToScreen(nodeViewModel.MousePosition.Longitude, nodeViewModel.MousePosition.Latitude);

        // The node and the mouse need screen points; a next node without one is not drawn.
        if (nodePoint != null && mousePoint != null)
        {
            // Corners offset by 3 each way form a 6×6 box centred on the rounded node. For
            // example, a node at (100.4, 50.6) rounds to (100, 51) and gives a box from (97, 48)
            // to (103, 54).
            var p1 = new System.Windows.Point(System.Math.Round(nodePoint.Value.X) - 3, System.Math.Round(nodePoint.Value.Y) - 3);
            var p2 = new System.Windows.Point(System.Math.Round(nodePoint.Value.X) + 3, System.Math.Round(nodePoint.Value.Y) + 3);

            // Opening the render context replaces any previous drawing of this visual. If the node
            // or the mouse is off-screen, the old drawing is left unchanged.
            using (var drawingContext = this.RenderOpen())
            {
                {
                    drawingContext.DrawLine(highlightPen, new System.Windows.Point(System.Math.Round(nodePoint.Value.X), System.Math.Round(nodePoint.Value.Y)), new System.Windows.Point(System.Math.Round(mousePoint.Value.X), System.Math.Round(mousePoint.Value.Y)));
                    drawingContext.DrawRectangle(Brushes.Yellow, null, new System.Windows.Rect(p1, p2));

                    if (nodeViewModel.NextNode != null)
                    {
                        var np = dc.GeoToScreen(nodeViewModel.NextNode.Longitude, nodeViewModel.NextNode.Latitude);
                        // Returning here still disposes the drawing context. The node square and
                        // mouse line already drawn are kept, and only the next-node parts are left
                        // out.
                        if (np == null)
                            return;
                        var p11 = new System.Windows.Point(System.Math.Round(np.Value.X) - 3, System.Math.Round(np.Value.Y) - 3);
                        var p22 = new System.Windows.Point(System.Math.Round(np.Value.X) + 3, System.Math.Round(np.Value.Y) + 3);

                        drawingContext.DrawRectangle(Brushes.Yellow, null, new System.Windows.Rect(p11, p22));
                        // Joining the mouse to both the node and its next node shows both segments
                        // that end at the mouse position.
                        drawingContext.DrawLine(highlightPen, new System.Windows.Point(System.Math.Round(np.Value.X), System.Math.Round(np.Value.Y)), new System.Windows.Point(System.Math.Round(mousePoint.Value.X), System.Math.Round(mousePoint.Value.Y)));
                    }
                }
            }
        }
    }
}
