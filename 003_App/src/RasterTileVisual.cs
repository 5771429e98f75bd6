/*
 * Supplies an image brush for one raster tile. The tile's image is used at once if it is present;
 * otherwise the brush is filled when the tile reports that its image source changed, with an
 * optional fade-in. Opacity writes go straight to the brush.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

public sealed class RasterTileVisual : ViewModelBase2
{
    private ImageHolderBase BruTileViewModel;
    private ImageBrush _imageBrushToDraw;
    internal RasterTileVisual(ImageHolderBase tileViewModel)
    {
        _imageBrushToDraw = new ImageBrush();
        this.BruTileViewModel = tileViewModel;
        if(tileViewModel.ImageSource != null)
        {
            _imageBrushToDraw.ImageSource = tileViewModel.ImageSource;
            return;
        }
        this.BruTileViewModel.AddImageSourceChanged(new EventHandler<EventArgs>(RasterImageAsset_ImageTileAvailable));
    }
    public bool AnimateOpacity { get; set;}
    private double _opacity = 1.0;
    public double Opacity
    {
        get { return _opacity; }
        set { _opacity = value; _imageBrushToDraw.Opacity = value; }
    }

    private void RasterImageAsset_ImageTileAvailable(object sender, EventArgs e)
    {
        if (BruTileViewModel.ImageSource != null)
        {
            if (AnimateOpacity) {
                _imageBrushToDraw.Opacity = 0;
                _imageBrushToDraw.BeginAnimation(ImageBrush.OpacityProperty, CreateFadeInStoryboard());
            }

            // FillBehavior.Stop returns the property to its base value when the fade ends, so the
            // base value must be the target opacity; left at the zero set above, the tile would
            // vanish after fading in.
            _imageBrushToDraw.Opacity = Opacity;
            _imageBrushToDraw.ImageSource = BruTileViewModel.ImageSource;

            BruTileViewModel.RemoveImageSourceChanged(new EventHandler<EventArgs>(RasterImageAsset_ImageTileAvailable));
        }
    }

    internal ImageBrush ImageBrushToDraw() { return _imageBrushToDraw; }
    private void SetImageBrushToDraw(ImageBrush parameter) { _imageBrushToDraw = parameter; }
    public ImageHolderBase RasterTile
    {
        get { return BruTileViewModel; }
        private set { BruTileViewModel = value; }
    }

    private DoubleAnimation CreateFadeInStoryboard()
    {
        // Fades from 0 to the Opacity value read when this animation is created, over half a
        // second.
        return new DoubleAnimation
        {
            From = 0,
            To = Opacity,
            Duration = TimeSpan.FromSeconds(0.5),
            FillBehavior = FillBehavior.Stop
        };
    }

}
