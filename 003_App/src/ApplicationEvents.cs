using System;

/// <summary>
/// The application's one hub for live sensor events. The connected depth provider's readings are
/// passed on to the scale handler; the connected position provider's positions to the changed
/// (device) handler and its headings to DepthChanged. Listeners attach here, so they keep working
/// when a provider is connected again.
/// </summary>
public sealed class ApplicationEvents : IHandlerStore
{
    private static readonly ApplicationEvents instance = new ApplicationEvents();

    private ValueEventHandler scaleHandler;

    private DeviceEventHandler deviceHandler;

    public event ViewEventHandler DepthChanged;

    private ApplicationEvents()
    {
    }

    public static ApplicationEvents GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// The source position listeners use when they are given none: the hub itself.
    /// </summary>
    public static IHandlerStore GetDefaultSource()
    {
        return instance;
    }

    public ValueEventHandler GetScaleHandler()
    {
        return scaleHandler;
    }

    public void SetScaleHandler(ValueEventHandler handler)
    {
        scaleHandler = handler;
    }

    public DeviceEventHandler GetChangedHandler()
    {
        return deviceHandler;
    }

    public void SetChangedHandler(DeviceEventHandler handler)
    {
        deviceHandler = handler;
    }

    public ViewEventHandler GetSelectedHandler()
    {
        return DepthChanged;
    }

    public void SetSelectedHandler(ViewEventHandler handler)
    {
        DepthChanged = handler;
    }

    /// <summary>
    /// A provider connected again is hooked once: the earlier hook is taken off first.
    /// </summary>
    public static void RaiseDepthProviderConnected(ILiveTrackHolder provider)
    {
        ValueEventHandler relay = instance.OnDepthReading;
        provider.SetHandler((ValueEventHandler)Delegate.Combine(Delegate.Remove(provider.GetHandler(), relay), relay));
    }

    public static void RaisePositionProviderConnected(IHandlerStore provider)
    {
        DeviceEventHandler positionRelay = instance.OnPosition;
        provider.SetChangedHandler((DeviceEventHandler)Delegate.Combine(Delegate.Remove(provider.GetChangedHandler(), positionRelay), positionRelay));
        ViewEventHandler headingRelay = instance.OnHeading;
        provider.SetSelectedHandler((ViewEventHandler)Delegate.Combine(Delegate.Remove(provider.GetSelectedHandler(), headingRelay), headingRelay));
    }

    private void OnDepthReading(object sender, ScaleChangedEventArgs e)
    {
        scaleHandler?.Invoke(sender, e);
    }

    private void OnPosition(object sender, DeviceArgs e)
    {
        deviceHandler?.Invoke(sender, e);
    }

    private void OnHeading(object sender, DepthChangedEventArgs e)
    {
        DepthChanged?.Invoke(sender, e);
    }
}
