public sealed class GpsDepthTrackContextMenuGenerator : ContextMenuGenerator
{
    private readonly LorroZo.ViewModels.GPSDepthTrackViewModel gpsDepthTrack;

    public GpsDepthTrackContextMenuGenerator(LorroZo.ViewModels.GPSDepthTrackViewModel track) : base(track)
    {
        gpsDepthTrack = track;
    }

    protected override System.Collections.Generic.IEnumerable<object> SingleAssetMenuItems(SelectableItem item)
    {
        // A null item gives an empty list rather than null, so callers can always enumerate the
        // result.
        if (item == null)
        {
            return new System.Collections.Generic.List<object>();
        }

        // The item's own entries come first, and segment entries are appended after them.
        System.Collections.Generic.IList<object> d = new System.Collections.Generic.List<object>(item.ProvideMenuItems());
        SegmentViewModelAdapter segmentAsset = (object)item as SegmentViewModelAdapter;
        if (segmentAsset != null)
        {
            foreach (object s in SegmentContextMenu.BuildSegmentMenuItems(segmentAsset.MosaicSegmentViewModel))
            {
                d.Add(s);
            }
        }

        return d;
    }
}
