/*
 * Relays a ChannelDropHandler's change event to listeners through WPF's weak event pattern, so
 * subscribing does not keep listeners alive.
 */
using System;
using System.Windows;

internal sealed class SourceWeakEventManager : WeakEventManager
{
    private static SourceWeakEventManager GetManager()
    {
        Type managerType = typeof(SourceWeakEventManager);
        // WPF stores one manager per type; the first request creates and registers it.
        SourceWeakEventManager manager = (SourceWeakEventManager)GetCurrentManager(managerType);
        if (manager == null)
        {
            manager = new SourceWeakEventManager();
            SetCurrentManager(managerType, manager);
        }
        return manager;
    }

    public static void AddListener(ChannelDropHandler source, IWeakEventListener listener)
    {
        GetManager().ProtectedAddListener(source, listener);
    }

    public static void RemoveListener(ChannelDropHandler source, IWeakEventListener listener)
    {
        GetManager().ProtectedRemoveListener(source, listener);
    }

    /// <summary>
    /// WPF calls this when a source gets its first listener, and calls StopListening when it loses
    /// its last.
    /// </summary>
    protected override void StartListening(object source)
    {
        ((ChannelDropHandler)source).AddChangedHandler(new LoadedEventHandler(OnSourceChanged));
    }

    /// <summary>
    /// Removal works with a fresh delegate because delegates for the same method and instance
    /// compare equal.
    /// </summary>
    protected override void StopListening(object source)
    {
        ((ChannelDropHandler)source).RemoveChangedHandler(new LoadedEventHandler(OnSourceChanged));
    }

    private void OnSourceChanged(object sender, EventArgs e)
    {
        DeliverEvent(sender, e);
    }
}
