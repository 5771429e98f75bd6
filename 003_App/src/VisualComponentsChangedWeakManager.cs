/*
 * Weak event manager for VisualComponentsChangedEvent on IVisualComponentEvents sources. The
 * source's event holds only this manager, which lets listeners be collected while the source
 * lives. One manager instance is created on first use and registered with the WeakEventManager
 * base. AddListener and RemoveListener go through that instance, the base calls StartListening and
 * StopListening per source, and each raised event is delivered to the listeners' ReceiveWeakEvent.
 */
using System;
using System.Windows;

sealed class VisualComponentsChangedWeakManager : WeakEventManager {

    public VisualComponentsChangedWeakManager() {}

    private static VisualComponentsChangedWeakManager CurrentManager {
        get {
            Type managerType = typeof(VisualComponentsChangedWeakManager);
            // GetCurrentManager returns null until a manager of this type is registered, so the
            // first access creates one.
            VisualComponentsChangedWeakManager manager = (VisualComponentsChangedWeakManager)GetCurrentManager(managerType);

            // at first use, create and register a new manager
            if (manager == null) {
                manager = new VisualComponentsChangedWeakManager();
                SetCurrentManager(managerType, manager);
            }

            return manager;
        }
    }

    public static void AddListener(IVisualComponentEvents source, IWeakEventListener listener) {
        CurrentManager.ProtectedAddListener(source, listener);
    }

    public static void RemoveListener(IVisualComponentEvents source, IWeakEventListener listener) {
        CurrentManager.ProtectedRemoveListener(source, listener);
    }

    protected override void StartListening(object source) {
        // The cast requires every source passed to AddListener to implement
        // IVisualComponentEvents.
        IVisualComponentEvents visualComponentEvents = (IVisualComponentEvents)source;
        visualComponentEvents.VisualComponentsChangedEvent += OnVisualComponentsChangedEvent;
    }

    protected override void StopListening(object source) {
        IVisualComponentEvents visualComponentEvents = (IVisualComponentEvents)source;
        visualComponentEvents.VisualComponentsChangedEvent -= OnVisualComponentsChangedEvent;
    }

    /// <summary>
    /// DeliverEvent passes the sender and arguments on to each listener registered for this source.
    /// </summary>
    private void OnVisualComponentsChangedEvent(object sender, EventArgs args) { DeliverEvent(sender, args); }
}
