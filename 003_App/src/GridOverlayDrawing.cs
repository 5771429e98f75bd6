/*
 * Draws a checkered frame of alternating dark and white bands along the edges of the layer's
 * extent, first the top and bottom edges and then the left and right. Each band is one step long
 * and about 7 image pixels thick. Geographic corners become panel pixels through
 * GeoProjection.ToPixel against the panel's current extent, and every band goes into one drawing
 * context that RenderOpen opens and the method closes at the end.
 */
using System.Windows;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;
using Point = System.Windows.Point;

internal sealed class GridOverlayDrawing : IVisualComponent
{
    private double gridResolution;
    private SolidColorBrush borderBrush;
    private Pen borderPen;
    private readonly Size imageSize;
    private readonly GeographicExtent extent;

    public GridOverlayDrawing( Size size, GeographicExtent ext, double resolution )
    {
        imageSize = size;
        extent = ext;
        
        gridResolution = resolution;
        
        borderBrush = new SolidColorBrush(Color.FromArgb(255, 0, 44, 98));
        borderPen = new Pen( borderBrush, 1 );
    }
    
    public override void Render(App.Commands.PanelControl panel)
    {
        // The band length is a fifth of the grid resolution, so a resolution of 1.0 gives bands
        // 0.2 degrees long.
        double dl = gridResolution / 5;
        // The int cast truncates toward zero, so a negative start needs one extra step to reach or
        // pass the edge: MinLongitude -0.5 with a step of 0.2 gives -0.4 and then -0.6.
        double lon_start = (int) ( extent.MinLongitude / dl ) * dl;
        if (extent.MinLongitude < 0)
            lon_start -= dl;
        // The colour flag carries over from the horizontal loop into the vertical one, so the
        // alternation does not restart there.
        bool last = true;
        Point tl, br;
        GeoProjection.GetCorners(panel.CurrentExtent(), out tl, out br);
        DrawingContext dc = RenderOpen();
        // This is pixels per degree of latitude, so 7 / sy is 7 image pixels in degrees: a height
        // of 700 over 7 degrees gives 0.07.
        double sy = imageSize.Height / extent.Height;
        do
        {
            Point pnt1 = GeoProjection.ToPixel
                (panel.RenderSize, tl, br, new Point(lon_start, extent.MaxLatitude));
            Point pnt2 = GeoProjection.ToPixel
                (panel.RenderSize, tl, br, new Point(lon_start + dl, extent.MaxLatitude - 7 / sy));
            dc.DrawRectangle(last ? borderBrush : Brushes.White, borderPen, new Rect(pnt1, pnt2));

            pnt1 = GeoProjection.ToPixel
                (panel.RenderSize, tl, br, new Point(lon_start, extent.MinLatitude + 7 / sy));
            pnt2 = GeoProjection.ToPixel
                (panel.RenderSize, tl, br, new Point(lon_start + dl, extent.MinLatitude));
            dc.DrawRectangle(last ? borderBrush : Brushes.White, borderPen, new Rect(pnt1, pnt2));

            last = !last;
            
            lon_start += dl;
        } while (lon_start <= panel.CurrentExtent().MaxLongitude);

        double lat_start = extent.MinLatitude;
        lat_start = (int) ( lat_start / dl ) * dl;
        if (extent.MinLatitude < 0)
            lat_start -= dl;

        double sx = imageSize.Width / extent.Width;
        do
        {
            Point pnt1 = GeoProjection.ToPixel
                (panel.RenderSize, tl, br, new Point(extent.MinLongitude, lat_start));
            Point pnt2 = GeoProjection.ToPixel
                (panel.RenderSize, tl, br, new Point(extent.MinLongitude + 7 / sx, lat_start + dl));
            dc.DrawRectangle(last ? borderBrush : Brushes.White, borderPen, new Rect(pnt1, pnt2));

            pnt1 = GeoProjection.ToPixel
                (panel.RenderSize, tl, br, new Point(extent.MaxLongitude - 7 / sx, lat_start));
            pnt2 = GeoProjection.ToPixel
                (panel.RenderSize, tl, br, new Point(extent.MaxLongitude, lat_start + dl));
            dc.DrawRectangle(last ? borderBrush : Brushes.White, borderPen, new Rect(pnt1, pnt2));

            last = !last;

            lat_start += dl;
        } while( lat_start <= extent.MaxLatitude );

        dc.Close();
    }
}
