/*
 * Selectable item tied to a mosaic view model. Selecting it sets its state and copies the mosaic's
 * mouse-over segment into its selected segment. Its context menu comes from that selected segment.
 */
using System.Collections.Generic;
using LorroZo.ViewModels.Mosaic;

public sealed class MosaicSegmentItem : SelectableItem
{
    private readonly SidescanMosaicViewModel _mosaic;
    private SelectionChangedHandler _visualAssetChanged;

    public MosaicSegmentItem(SidescanMosaicViewModel mosaic)
    {
        CanMouseOver = true;
        CanSelect = true;
        _mosaic = mosaic;
    }

    public SidescanMosaicViewModel Mosaic
    {
        get { return _mosaic; }
    }

    public override bool SelectSegment(bool select)
    {
        // A non-selectable item returns false and leaves its state unchanged; the constructor
        // enables selection.
        if (!CanSelect)
        {
            return false;
        }
        State = select ? SelectedState.Selected : SelectedState.Normal;
        // This copy runs for both select and deselect.
        Mosaic.SelectedSegment = Mosaic.MouseOverSegment;
        return true;
    }

    public SelectionChangedHandler VisualAssetChanged
    {
        get { return _visualAssetChanged; }
        set { _visualAssetChanged = value; }
    }

    public override IEnumerable<object> ProvideMenuItems()
    {
        if (Mosaic.SelectedSegment != null)
        {
            return SegmentContextMenu.BuildSegmentMenuItems(Mosaic.SelectedSegment);
        }
        // When no segment is selected, the base menu is used.
        return base.ProvideMenuItems();
    }
}
