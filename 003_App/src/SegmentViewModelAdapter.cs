/*
 * Presents one mosaic segment as a selectable item by passing through its geometry and display
 * settings and relaying its change notifications. The constructor subscribes through WPF's
 * `PropertyChangedEventManager` to the segment, its `Properties`, the sidescan mosaic's
 * `Properties` and the sidescan mosaic itself. Geometry changes raise `VisualAssetChanged`, while
 * display-setting changes are re-raised as `PropertyChanged` under the same name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;
using LorroZo.ViewModels.Mosaic;

public sealed partial class SegmentViewModelAdapter : SelectableItem
{
    private readonly MosaicSegmentViewModel _mosaic;
    /// <summary>
    /// `PropertyChangedEventManager` holds listeners weakly, so these fields keep the listener
    /// objects alive for as long as the adapter exists.
    /// </summary>
    private readonly WeakEventListener<PropertyChangedEventArgs> _segmentListener;
    private readonly WeakEventListener<PropertyChangedEventArgs> _imageListener;
    private List<Polygon> _visibleBoundary;
    public SegmentViewModelAdapter(MosaicSegmentViewModel a)
    {
        _mosaic = a;
        _segmentListener = new WeakEventListener<PropertyChangedEventArgs>(MosaicPropertyChanged);
        // An empty property name subscribes to every property change of the source.
        PropertyChangedEventManager.AddListener(_mosaic, 
            _segmentListener, string.Empty);
        // The segment and its `Properties` share one handler, which filters purely by property
        // name.
        PropertyChangedEventManager.AddListener(_mosaic.Properties, _segmentListener, string.Empty);
        PropertyChangedEventManager.AddListener(_mosaic.SidescanMosaicViewModel.Properties, _segmentListener, string.Empty);
        _imageListener = new WeakEventListener<PropertyChangedEventArgs>(ImagePropertyChanged);
        PropertyChangedEventManager.AddListener(_mosaic.SidescanMosaicViewModel, _imageListener, string.Empty);
    }
    public MosaicSegmentViewModel MosaicSegmentViewModel => _mosaic;
    /// <summary>
    /// The mosaic's lookup of the selected palette; null when the segment or its mosaic is absent.
    /// </summary>
    public List<Color> Palette => _mosaic?.SidescanMosaicViewModel?.Palette;
    public GeographicExtent Extent => _mosaic.Extent;
    public List<Polygon> VisibleBoundary => _mosaic.VisibleBoundary;
    public List<ShipTrackSegment> SegmentQuads => _mosaic.SegmentQuads;
    public List<ShipTrackSegment> VisibleQuads => _mosaic.VisibleQuads;
    public bool Visible => _mosaic.Visible;

    private void MosaicPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Geometry changes only signal `VisualAssetChanged` and return, without raising
        // `PropertyChanged`.
        if (e.PropertyName == "Extent" || 
            e.PropertyName == "SegmentQuads" || 
            e.PropertyName == "VisibleQuads" ||
            e.PropertyName == "VisibleBoundary")
        {
            VisualAssetChanged?.Invoke(this);
            return;
        }

        // These names are forwarded unchanged. `Opacity`, `Contrast` and `Brightness` match the
        // pass-through properties below, which read `_mosaic.Properties`.
        if (e.PropertyName == "RenderDelay" || e.PropertyName == "EditTrackIndex" ||
            e.PropertyName == "SelectedPoint" ||
            e.PropertyName == nameof(Opacity) || e.PropertyName == nameof(Contrast) ||
            e.PropertyName == nameof(Brightness))
        {
            OnPropertyChanged(e.PropertyName);
        }
    }

    /* Mosaic Properties */
    public double Opacity => _mosaic.Properties.Opacity;
    public int Contrast => _mosaic.Properties.Contrast;
    public int Brightness => _mosaic.Properties.Brightness;
    public bool GainAdjust => _mosaic.SidescanMosaicViewModel.Properties.GainAdjust;

    private void ImagePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // A gain change both refreshes bindings and marks the visual asset as changed.
        if (e.PropertyName == "GainAdjust")
        {
            OnPropertyChanged("GainAdjust");
            VisualAssetChanged?.Invoke(this);
        }
    }
}
