/*
 * Draws a background layer in one of two ways: through a raster tile overlay when the layer's
 * image has MBTiles, or as an image brush stretched over the image's geographic extent. Opacity
 * changes on the layer view model reach whichever of the two was created, through a
 * property-change listener registered in the constructor.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;
using Views;

public sealed class BackgroundLayerVisual : DrawingVisualComponentAsset
{
    private readonly BackgroundImageLayerViewModel map;
    private readonly RasterTileOverlay _MBTilesRender;
    private readonly ImageBrush backgroundBrush;
    /// <summary>
    /// Kept in a field because PropertyChangedEventManager holds its listeners only weakly; without
    /// this reference the listener could be collected and opacity updates would stop.
    /// </summary>
    private readonly WeakEventListener<PropertyChangedEventArgs> mapPropertyListener;
    public BackgroundLayerVisual(BackgroundImageLayerViewModel map):base(map)
    {
        SetKeepInSyncWithView(true);
        this.map = map;
        if (map?.BackgroundImage?.MBTiles != null)
        {
            _MBTilesRender = new RasterTileOverlay(map?.BackgroundImage?.MBTiles, map, map.Opacity, false);
        }
        else if (map?.BackgroundImage?.Image != null)
        {
            this.backgroundBrush = new ImageBrush(map.BackgroundImage.Image) { Opacity = map.Opacity };
        }
        mapPropertyListener = new WeakEventListener<PropertyChangedEventArgs>((sender, pe) =>
        {
            if (pe.PropertyName == nameof(map.Opacity))
            {
                if (backgroundBrush != null)
                    this.backgroundBrush.Opacity = map.Opacity;
                if (_MBTilesRender != null)
                    _MBTilesRender.Opacity = map.Opacity;
            }
        });
        // An empty property name subscribes to every property change, so the handler itself
        // filters for Opacity.
        PropertyChangedEventManager.AddListener(map, mapPropertyListener, string.Empty);
    }
    public override void Render(App.Commands.PanelControl renderer)
    {
        using (DrawingContext dc = RenderOpen())
        {
            if (_MBTilesRender != null)
            {
                _MBTilesRender.OnRender(renderer, dc);
            }
            else
            {
                Point? topLeft = renderer.GeoToScreen(map.BackgroundImage.Extent.MinLongitude, map.BackgroundImage.Extent.MaxLatitude);
                Point? BottomRight = renderer.GeoToScreen(map.BackgroundImage.Extent.MaxLongitude, map.BackgroundImage.Extent.MinLatitude);

                // RenderOpen has already cleared the earlier content, so returning here leaves the
                // visual empty until the next Render.
                if (!topLeft.HasValue || !BottomRight.HasValue) return;

                Rect rect = new Rect(topLeft.Value, BottomRight.Value);

                dc.DrawRectangle(backgroundBrush, null, rect);
            }
        }

    }
}
