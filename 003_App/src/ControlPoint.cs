/*
 * Pairs a pixel position with a GPS position under a numeric Id, and raises a change notification
 * whenever either position is set.
 */
using System.Windows;

public sealed class ControlPoint : ViewModelBase2
{
    private long id;
    private Point pixelPosition;
    private Point gpsPosition;

    public ControlPoint(Point pixelPosition, Point gpsPosition, long id = 0L)
    {
        // Id defaults to 0 and can only be reassigned from inside the assembly.
        Id = id;
        PixelPosition = pixelPosition;
        GPSPosition = gpsPosition;
    }

    public long Id
    {
        get { return id; }
        internal set { id = value; }
    }

    public Point PixelPosition
    {
        get { return pixelPosition; }
        set
        {
            // The notification is raised even when the new point equals the old one, since no
            // comparison is made.
            pixelPosition = value;
            OnPropertyChanged(StringTable.Lookup(303856765));
        }
    }

    public Point GPSPosition
    {
        get { return gpsPosition; }
        set
        {
            gpsPosition = value;
            OnPropertyChanged(StringTable.Lookup(303856641));
        }
    }
}
