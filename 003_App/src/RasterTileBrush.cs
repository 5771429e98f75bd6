/*
 * Wraps a map tile's image in a WPF ImageBrush whose opacity follows the Opacity property. If the
 * tile already has an image it is used at once. Otherwise the brush stays empty until the tile
 * raises ImageGenerated, at which point the image is applied, with a half-second fade-in when
 * AnimateOpacity is set, and the handler unsubscribes itself.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Animation;

public sealed class RasterTileBrush : ViewModelBase2
{
    private bool animateOpacity;
    private ImageBrush imageTileBrush;
    private MapTile2 rasterTile;
    private double opacity = 1d;

    internal RasterTileBrush(MapTile2 renderableTile)
    {
        //Create the new brush, with no default image
        SetImageBrush(new ImageBrush());
        //Set renderableTile
        RasterTile = renderableTile;
        if (renderableTile.ImageSource != null)
        {
            GetImageBrush().ImageSource = renderableTile.ImageSource;
            // Returning here means the handler is never attached, because the image is already
            // available.
            return;
        }
        renderableTile.ImageGenerated += RenderableTileImageGenerated;
    }

    public bool AnimateOpacity
    {
        get => animateOpacity;
        set => animateOpacity = value;
    }

    public double Opacity
    {
        get => opacity;
        set
        {
            opacity = value;
            GetImageBrush().Opacity = value;
        }
    }

    private void RenderableTileImageGenerated(object sender, System.EventArgs e)
    {
        // Events raised while the tile still has no image are ignored, and the handler stays
        // attached for a later event.
        if (RasterTile.ImageSource != null)
        {
            if (AnimateOpacity == true)
            {
                GetImageBrush().Opacity = 0;
                // The animation runs from 0 up to Opacity. FillBehavior.Stop releases its hold
                // once it ends, so the local Opacity set below takes over.
                GetImageBrush().BeginAnimation(Brush.OpacityProperty, GetNewOpacityAnimation());
            }

            GetImageBrush().Opacity = Opacity;
            GetImageBrush().ImageSource = RasterTile.ImageSource;
            // Detaches once the image is applied, so later events no longer reach this brush.
            RasterTile.ImageGenerated -= RenderableTileImageGenerated;
        }
    }

    internal ImageBrush GetImageBrush()
    {
        return imageTileBrush;
    }

    private void SetImageBrush(ImageBrush brush)
    {
        imageTileBrush = brush;
    }

    public MapTile2 RasterTile
    {
        get => rasterTile;
        private set => rasterTile = value;
    }

    private DoubleAnimation GetNewOpacityAnimation()
    {
        return new DoubleAnimation
        {
            From = 0,
            To = Opacity,
            Duration = TimeSpan.FromSeconds(0.5),
            FillBehavior = FillBehavior.Stop,
        };
    }
}
