/*
 * Relays the DepthChanged event of the ApplicationEvents singleton to listeners through a WPF
 * weak-event manager, so the singleton holds no strong references to them. Listeners register
 * through the static AddListener and RemoveListener. The WeakEventManager base calls
 * StartListening when the first listener for the source arrives and StopListening after the last
 * one leaves, which attach and detach the single handler.
 */
using System;
using System.Windows;

internal sealed class StateWeakEventManager : WeakEventManager
{
    /// <summary>
    /// Creates the manager on first use and registers it with the base, so later calls reuse the
    /// same instance.
    /// </summary>
    private static StateWeakEventManager GetCurrentManager()
    {
        Type managerType = typeof(StateWeakEventManager);

        StateWeakEventManager currentManager = (StateWeakEventManager)GetCurrentManager(managerType);
        if (currentManager == null)
        {
            currentManager = new StateWeakEventManager();
            SetCurrentManager(managerType, currentManager);
        }

        return currentManager;
    }

    public static void AddListener(IWeakEventListener listener)
    {
        GetCurrentManager().ProtectedAddListener(ApplicationEvents.GetInstance(), listener);
    }

    public static void RemoveListener(IWeakEventListener listener)
    {
        GetCurrentManager().ProtectedRemoveListener(ApplicationEvents.GetInstance(), listener);
    }

    protected override void StartListening(object source)
    {
        ApplicationEvents applicationEvents = ApplicationEvents.GetInstance();
        applicationEvents.DepthChanged += OnDepthChanged;
    }

    protected override void StopListening(object source)
    {
        ApplicationEvents applicationEvents = ApplicationEvents.GetInstance();
        applicationEvents.DepthChanged -= OnDepthChanged;
    }

    private void OnDepthChanged(object sender, DepthChangedEventArgs args)
    {
        // Forwards the event to every listener registered for this source.
        DeliverEvent(sender, args);
    }
}
