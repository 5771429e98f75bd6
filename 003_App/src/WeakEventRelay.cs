/*
 * Relays DeviceEventHandler events from an IHandlerStore to IWeakEventListener objects without the
 * store holding them strongly. The current manager instance is fetched or created lazily through
 * WPF's manager registry. A null source is replaced by ApplicationEvents' default source, so
 * adding and removing with null both target that same store.
 */
using System;
using System.Windows;

internal sealed class WeakEventRelay : WeakEventManager
{
    private static WeakEventRelay GetCurrentRelay()
    {
        Type managerType = typeof(WeakEventRelay);
        var manager = (WeakEventRelay)GetCurrentManager(managerType);
        if (manager == null)
        {
            manager = new WeakEventRelay();
            SetCurrentManager(managerType, manager);
        }

        return manager;
    }

    public static void AddListener(IWeakEventListener listener, IHandlerStore source)
    {
        if (source == null)
        {
            source = ApplicationEvents.GetDefaultSource();
        }

        GetCurrentRelay().ProtectedAddListener(source, listener);
    }

    public static void RemoveListener(IWeakEventListener listener, IHandlerStore source)
    {
        if (source == null)
        {
            source = ApplicationEvents.GetDefaultSource();
        }

        GetCurrentRelay().ProtectedRemoveListener(source, listener);
    }

    /// <summary>
    /// WPF calls this when a source gets its first listener, and StopListening when the last one
    /// leaves. Both edit the store's handler chain.
    /// </summary>
    protected override void StartListening(object source)
    {
        var store = source as IHandlerStore;
        store.SetChangedHandler(store.GetChangedHandler() + new DeviceEventHandler(OnDeviceEvent));
    }

    protected override void StopListening(object source)
    {
        var store = source as IHandlerStore;
        // Removal works because delegates built from the same instance and method compare equal.
        store.SetChangedHandler(store.GetChangedHandler() - new DeviceEventHandler(OnDeviceEvent));
    }

    private void OnDeviceEvent(object sender, DeviceArgs args)
    {
        DeliverEvent(sender, args);
    }
}
