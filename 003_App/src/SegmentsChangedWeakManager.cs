/*
 * Weak event manager for a sidescan mosaic view model's SegmentViewModelsChanged event, so
 * listeners are held weakly and the source does not keep them alive. The static AddListener and
 * RemoveListener methods go through one manager instance, created on first use. WPF calls
 * StartListening and StopListening to attach and detach a single handler on each source, and that
 * handler forwards every event to the registered listeners.
 */
using System;
using System.Windows;

using LorroZo.ViewModels.Mosaic;

internal sealed class SegmentsChangedWeakManager : WeakEventManager
{
    public SegmentsChangedWeakManager()
    {
    }

    private static SegmentsChangedWeakManager GetManager()
    {
        Type managerType = typeof(SegmentsChangedWeakManager);
        // Reuses the manager already registered for this type; a new one is created and registered
        // only when none exists.
        SegmentsChangedWeakManager manager = (SegmentsChangedWeakManager)GetCurrentManager(managerType);
        if (manager == null)
        {
            manager = new SegmentsChangedWeakManager();
            SetCurrentManager(managerType, manager);
        }

        return manager;
    }

    public static void AddListener(SidescanMosaicViewModel source, IWeakEventListener listener)
    {
        SegmentsChangedWeakManager.GetManager().ProtectedAddListener(source, listener);
    }

    public static void RemoveListener(SidescanMosaicViewModel source, IWeakEventListener listener)
    {
        SegmentsChangedWeakManager.GetManager().ProtectedRemoveListener(source, listener);
    }

    protected override void StartListening(object source)
    {
        ((SidescanMosaicViewModel)source).SegmentViewModelsChanged += this.OnSegmentViewModelsChanged;
    }

    protected override void StopListening(object source)
    {
        ((SidescanMosaicViewModel)source).SegmentViewModelsChanged -= this.OnSegmentViewModelsChanged;
    }

    private void OnSegmentViewModelsChanged(object sender, SegmentsChangedEventArgs e)
    {
        // DeliverEvent passes the event to each listener registered for this sender.
        this.DeliverEvent(sender, e);
    }
}
