/*
 * Wraps a background image view model as a map layer with one background image visual. It
 * re-raises the view model's VisualAssets change as its own and reads its extent from the view
 * model.
 */
using System.ComponentModel;
using LorroZo.Core.Geo.Geometry;
using Views;

internal sealed class BackgroundImageVisualController : VisualAssetLayerBase
{
    private BackgroundImageViewModel _assetBackgroundImage;
    private readonly WeakEventListener<PropertyChangedEventArgs> _weakPropertyChangedListener;

    public BackgroundImageVisualController(BackgroundImageViewModel assetBackgroundImage)
    {
        _assetBackgroundImage = assetBackgroundImage;

        AddVisualAsset(new LorroZo.UserControls.VisualAssetBackgroundImage(_assetBackgroundImage));

        // Kept in a field because the event manager holds listeners weakly; without this reference
        // the listener could be collected and forwarding would stop.
        _weakPropertyChangedListener = new WeakEventListener<PropertyChangedEventArgs>((o, e) =>
        {
            if (e.PropertyName == "VisualAssets")
            {
                OnPropertyChanged("VisualAssets");
            }
        });
        PropertyChangedEventManager.AddListener(_assetBackgroundImage, _weakPropertyChangedListener, string.Empty);
    }

    public override GeographicExtent Extent
    {
        get
        {
            // Null when no view model was passed in.
            return _assetBackgroundImage?.Extent;
        }
    }
}
