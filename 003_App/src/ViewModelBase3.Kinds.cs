using LorroZo.ViewModels;
using LorroZo.ViewModels.Mosaic;

/// <summary>
/// Lets views test the kind of view model through plain bool properties, which suits bindings that
/// cannot do type checks.
/// </summary>
public abstract partial class ViewModelBase3
{
    public bool IsSidescanViewModel => this is SidescanMosaicViewModel;

    /// <summary>
    /// This is false for every view model that is not a sidescan one, so the cast never runs on
    /// another type.
    /// </summary>
    public bool SidescanSegmentSelected => IsSidescanViewModel && (this as SidescanMosaicViewModel).SegmentSelected;

    public bool IsTrackViewModel => this is GPSDepthTrackViewModel;

    public bool TrackSidescanSelected => IsTrackViewModel && (this as GPSDepthTrackViewModel).ShowSidescan;

    public bool IsProjectViewModel => this is ProjectViewModel;
}
