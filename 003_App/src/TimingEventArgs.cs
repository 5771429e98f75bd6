using System;

public sealed class TimingEventArgs : EventArgs
{
    private System.TimeSpan start;

    private System.TimeSpan duration;

    private System.Windows.Size viewportSize;

    private D3DTextureImage position;

    public TimingEventArgs()
    {
        // Duration, viewport size and position keep their default values until they are set.
        SetStart(System.TimeSpan.Zero);
    }

    public System.TimeSpan GetStart()
    {
        return start;
    }

    public void SetStart(System.TimeSpan value)
    {
        start = value;
    }

    public System.TimeSpan GetDuration()
    {
        return duration;
    }

    public void SetDuration(System.TimeSpan value)
    {
        duration = value;
    }

    public System.Windows.Size GetViewportSize()
    {
        return viewportSize;
    }

    public void SetViewportSize(System.Windows.Size value)
    {
        viewportSize = value;
    }

    public D3DTextureImage GetPosition()
    {
        return position;
    }

    public void SetPosition(D3DTextureImage value)
    {
        position = value;
    }
}
