// Stands in for DevComponents.WPF.Controls.SlidingContentControlState: the slide states the App gives a SlidingContentControl.
namespace DevComponents.WPF.Controls
{
    public enum SlidingContentControlState
    {
        Floating,
        Open,
        Pinned,
        Right
    }
}
