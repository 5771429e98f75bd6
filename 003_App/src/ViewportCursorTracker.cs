/*
 * Single shared tracker that turns device positions into samples carrying the current map scale.
 * The static constructor creates the instance and appends its handlers to the application's scale
 * and device-position events, keeping any handlers already attached. Scale changes only record the
 * value and its time; position events forward a sample to the handler set through SetHandler when
 * OnDevicePosition's rules allow.
 */
using System;

public sealed class ViewportCursorTracker : IEventHolder
{
    private DataEventHandler handler;

    private static ViewportCursorTracker instance;

    static ViewportCursorTracker()
    {
        SetInstance(new ViewportCursorTracker());
        ApplicationEvents scaleEvents = ApplicationEvents.GetInstance();
        scaleEvents.SetScaleHandler((ValueEventHandler)Delegate.Combine(scaleEvents.GetScaleHandler(), new ValueEventHandler(GetInstance().OnScaleChanged)));
        ApplicationEvents deviceEvents = ApplicationEvents.GetInstance();
        deviceEvents.SetChangedHandler((DeviceEventHandler)Delegate.Combine(deviceEvents.GetChangedHandler(), new DeviceEventHandler(GetInstance().OnDevicePosition)));
    }

    /// <summary>
    /// double.MaxValue marks that no position or scale has been seen yet.
    /// </summary>
    private double lastLatitude = double.MaxValue;

    private double lastLongitude = double.MaxValue;

    private double scale = double.MaxValue;

    private DateTimeOffset lastPositionTime = DateTimeOffset.MinValue;

    private DateTimeOffset lastScaleTime = DateTimeOffset.MinValue;

    public DataEventHandler GetHandler()
    {
        return handler;
    }

    public void SetHandler(DataEventHandler value)
    {
        handler = value;
    }

    public static ViewportCursorTracker GetInstance()
    {
        return instance;
    }

    private static void SetInstance(ViewportCursorTracker value)
    {
        instance = value;
    }

    private void OnDevicePosition(object sender, DeviceArgs args)
    {
        if (!LorroZo.Core.Geo.Geometry.Point.CoordinatesWithinRange(args.GetLatitude(), args.GetLongitude()))
            return;

        lastPositionTime = DateTimeOffset.Now;
        // A sample goes out only if a scale has arrived, the last scale change is under 3000 ms
        // old and the position moved; e.g. scale at 0 s and a new position at 2.5 s is sent, at
        // 3.2 s it is not.
        if (scale != double.MaxValue
            && (lastPositionTime - lastScaleTime).TotalMilliseconds < 3000d
            && (lastLatitude != args.GetLatitude() || lastLongitude != args.GetLongitude()))
        {
            DataEventHandler current = GetHandler();
            if (current != null)
            {
                ValueChangedEventArgs2 eventArgs = new ValueChangedEventArgs2();
                DepthSample sample = new DepthSample(0L)
                {
                    Latitude = args.GetLatitude(),
                    Longitude = args.GetLongitude()
                };
                // The scale factor travels in the sample's depth field.
                sample.SetDepth(scale);
                eventArgs.SetValue(sample);
                current.Invoke(this, eventArgs);
            }
        }

        // Updated whether or not a sample was sent; only out-of-range positions leave it
        // unchanged.
        lastLatitude = args.GetLatitude();
        lastLongitude = args.GetLongitude();
    }

    private void OnScaleChanged(object sender, ScaleChangedEventArgs args)
    {
        lastScaleTime = DateTimeOffset.Now;
        scale = args.GetScaleFactor();
    }
}
