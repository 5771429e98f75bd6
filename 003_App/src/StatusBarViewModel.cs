/*
 * Holds status bar state: mouse coordinates and depth formatted for display, status text,
 * progress, and the indeterminate and tracer flags. Mouse position and depth are stored as
 * nullable values, and the formatted string properties are computed on read. Bindings re-read them
 * after the notifications raised by SetMousePosition, the Depth setter and the global event
 * handler.
 */
using LorroZo.Models;
using System;
using System.Linq;
using System.Windows;

public sealed class StatusBarViewModel : ViewModelBase2
{
    Point? mousePosition;
    double? mouseDepth;

    readonly WeakEventListener<EventArgs> globalEventListener;
    public StatusBarViewModel()
    {
        // The listener is kept in a field so it lives as long as this view model.
        globalEventListener = new WeakEventListener<EventArgs>(new EventHandler<EventArgs>(OnGlobalEventRaised));
        GlobalEventHub.Register2(globalEventListener);

        IsIndeterminate = false;
    }
    public Point? MousePosition
    {
        get
        {
            return mousePosition;
        }

        set
        {
            mousePosition = value;
            OnPropertyChanged("MousePosition");
        }
    }
    public HeadingPanel LivePanelViewModel
    {
        get { return HeadingPanel.GetInstance(); }
    }
    void OnGlobalEventRaised(object sender, EventArgs e)
    {
        // Re-raises notifications for three looked-up property names so their bindings re-read the
        // formatted values.
        OnPropertyChanged(StringTable.Lookup(303853263));
        OnPropertyChanged(StringTable.Lookup(303853267));
        OnPropertyChanged(StringTable.Lookup(303853284));

    }

    public bool IsIndeterminate
    {
        get
        {
            return isIndeterminate;
        }
        set
        {
            isIndeterminate = value;
            OnPropertyChanged("IsIndeterminate");
        }
    }

    public string MouseLongitude
    {
        // Without a position the readout is an empty string; X is treated as longitude and Y as
        // latitude.
        get { return mousePosition.HasValue ? CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, mousePosition.Value.X) : string.Empty; }
    }

    public string MouseLatitude
    {
        get { return mousePosition.HasValue ? CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, mousePosition.Value.Y) : string.Empty; }
    }

    public string MouseDepth
    {
        get { return mouseDepth.HasValue ? DepthUnitConverter.FormatDepth(mouseDepth.Value, null, true) : string.Empty; }
    }

    string statusText;

    public string StatusText
    {
        get
        {
            return statusText;
        }

        set
        {
            statusText = value;
            OnPropertyChanged("StatusText");
        }
    }

    double depth;

    public double Depth
    {
        get
        {
            return depth;
        }

        set
        {
            depth = value;
            // Zero counts as no depth and clears the stored mouse depth so MouseDepth shows empty.
            // For example, 0 gives an empty string while 3.2 is formatted.
            if (depth != 0)
                this.mouseDepth = depth;
            else
                this.mouseDepth = null;
            OnPropertyChanged(StringTable.Lookup(303853284));
        }
    }

    int progressPercentage;

    public int ProgressPercentage
    {
        get
        {
            return progressPercentage;
        }

        set
        {
            progressPercentage = value;

            OnPropertyChanged("ProgressPercentage");
        }
    }

    public void SetMousePosition(Point? mousePosition)
    {
        MousePosition = mousePosition;
        // Two looked-up property names are notified after MousePosition, so their bindings read
        // them once the new position is stored.
        OnPropertyChanged(StringTable.Lookup(303853267));
        OnPropertyChanged(StringTable.Lookup(303853263));
    }

    public void SetStatus(string message, int progress)
    {
        StatusText = message;
        ProgressPercentage = progress;
    }

    bool showTracer;
    bool isIndeterminate;

    /// <summary>
    /// Resets the status text and progress to their defaults
    /// </summary>
    public void ClearStatus()
    {
        // Sets null text and zero progress, and each assignment raises its own change
        // notification.
        SetStatus(null, 0);
    }
    public bool ShowTracer
    {
        get
        {
            return showTracer;
        }

        set
        {
            showTracer = value;
            OnPropertyChanged("ShowTracer");
        }
    }
}
