/*
 * Draws a component's geographic extent as a rectangle on screen, using the component's brush and
 * pen.
 */
using System.Windows;
using System.Windows.Media;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;
using Views;

public sealed class ExtentRectangleVisual : DrawingVisualComponentAsset
{
    VisualComponent component;
    public ExtentRectangleVisual(VisualComponent component) : base(component)
    {
        SetComponent(component);
    }

    public VisualComponent GetComponent()
    {
        return component;
    }

    internal void SetComponent(VisualComponent component)
    {
        this.component = component;
    }

    public override void Render(App.Commands.PanelControl DCContext)
    {
        if (GetComponent().Extent != null)
        {
            // The top-left corner is minimum longitude with maximum latitude, and the bottom-right
            // is maximum longitude with minimum latitude; Rect orders the two points itself.
            Point? pStart = DCContext.GeoToScreen(GetComponent().Extent.MinLongitude, GetComponent().Extent.MaxLatitude);
            Point? pEnd = DCContext.GeoToScreen(GetComponent().Extent.MaxLongitude, GetComponent().Extent.MinLatitude);

            // If either corner has no screen position, or Extent is null, RenderOpen is never
            // called, so the visual keeps whatever it last drew.
            if (pStart != null && pEnd != null)
            {
                DrawingContext dc = this.RenderOpen();
                dc.DrawRectangle(GetComponent().Brush, GetComponent().Pen, new Rect(pStart.Value, pEnd.Value));
                dc.Close();
            }
        }
    }
}
