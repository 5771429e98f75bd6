using LorroZo.ViewModels;
using LorroZo.ViewModels.Mosaic;

/// <summary>
/// Lets views test the kind of view model through plain bool properties, which suits bindings that
/// cannot do type checks.
/// </summary>
public abstract class ViewModelBase3 : ViewModelBase2
{
    public abstract string Name { get; set; }

    protected bool canClose = true;

    public virtual string ImageSource => null;

    public bool IsSidescanViewModel => this is SidescanMosaicViewModel;

    /// <summary>
    /// This is false for every view model that is not a sidescan one, so the cast never runs on
    /// another type.
    /// </summary>
    public bool SidescanSegmentSelected => IsSidescanViewModel && (this as SidescanMosaicViewModel).SegmentSelected;

    public bool IsTrackViewModel => this is GPSDepthTrackViewModel;

    public bool TrackSidescanSelected => IsTrackViewModel && (this as GPSDepthTrackViewModel).ShowSidescan;

    public bool IsProjectViewModel => this is ProjectViewModel;


    /// <summary>
    /// Defaults to true. Subclasses may override it or set canClose.
    /// </summary>
    public virtual bool CanClose
    {
        get => canClose;
        set => canClose = value;
    }


    public virtual string serialize_state()
    {
        return null;
    }
}
