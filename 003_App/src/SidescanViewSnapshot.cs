/*
 * A value snapshot of sidescan mosaic view settings filled by Capture. Capture leaves Intensity,
 * Index and Generation unchanged, and in track review it keeps the earlier selected segment.
 */
using LorroZo.ViewModels.Mosaic;

public struct SidescanViewSnapshot
{
    public float Intensity;
    public int DisplayMode;
    public int ViewKind;
    public int Index;
    public int Generation;
    public int MouseOverSegmentId;
    public int SelectedSegmentId;
    private int _shading;

    public void Capture(SidescanMosaicViewModel mosaic, bool shading)
    {
        DisplayMode = (int)mosaic.Properties.DisplayMode;
        ViewKind = 1;
        _shading = shading ? 1 : 0;
        // Zero means no segment is under the mouse.
        MouseOverSegmentId = mosaic.MouseOverSegment?.SegmentId ?? 0;
        if (mosaic.IsTrackReview == false)
        {
            SelectedSegmentId = mosaic.SelectedSegment?.SegmentId ?? 0;
        }
    }
}
