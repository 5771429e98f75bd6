using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Core.Geo.Geometry;
using LorroZo.UserControls;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;
using Views;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using Point = System.Windows.Point;

/// <summary>
/// Project overlay visual.
/// </summary>
public sealed class ProjectOverlayVisual : DrawingVisualComponentAsset
{
    private LorroZo.Models.Project _project;
    private static SolidColorBrush _backgroundBrush;
    private static ImageBrush _uninitializedTilesBrush;
    private static SolidColorBrush _selectedPointFillBrush;
    private static Pen _uninitializedTilesPen;
    private static Pen _gridPen;
    GeographicExtent _extent;

    /// <summary>
    /// The brushes and pens are frozen, so every instance can share them and they can be used
    /// across threads; the selected point colour needs Application.Current with a "LorroZoOrange"
    /// resource when this type is first used.
    /// </summary>
    static ProjectOverlayVisual()
    {
        _gridPen = new Pen(Brushes.DarkGray, 0.5);
        _gridPen.Freeze();

        _uninitializedTilesPen = new Pen(Brushes.Gray, 1);
        _uninitializedTilesPen.Freeze();

        _uninitializedTilesBrush = new ImageBrush(new BitmapImage(new Uri(@"/LorroZo;component/Images/loadfileerror.bmp", UriKind.Relative)));
        _uninitializedTilesBrush.Freeze();

        _selectedPointFillBrush = new SolidColorBrush((Color)Application.Current.Resources[@"LorroZoOrange"]);
        _selectedPointFillBrush.Opacity = 1;
        _selectedPointFillBrush.Freeze();

        _backgroundBrush = new SolidColorBrush(Colors.White) { Opacity = 0.7 };
        _backgroundBrush.Freeze();
    }

    public ProjectOverlayVisual(VisualAssetProjectAsset asset)
        : base(asset)
    {
        this.IsHitTestVisible = true;
        _project = asset.Project;
        VisualBitmapScalingMode = BitmapScalingMode.NearestNeighbor;
    }

    /// <summary>
    /// Renders this asset; it draws nothing.
    /// </summary>
    /// <param name="renderContext">The render context.</param>
    public override void Render(App.Commands.PanelControl renderContext)
    {
    }

    /// <summary>
    /// Tests if the specified point is over this asset
    /// </summary>
    /// <param name="point">The geographic point.</param>
    /// <returns>SelectableItem</returns>
    public override SelectableItem MouseOver(Point point)
    {            
        // The geometry Point takes Y before X, so the WPF point's Y is passed first. If _extent is
        // null, the visual never reports the mouse as being over it.
        if( _extent !=null && _extent.Contains(new LorroZo.Core.Geo.Geometry.Point(point.Y, point.X)) )
        {
            return base.MouseOver(point);
        }
        return null;
    }
}
