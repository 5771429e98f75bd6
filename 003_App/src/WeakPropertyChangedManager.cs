/*
 * A weak event manager, one per TSource, that forwards a NotifyingCollection's Cleared event to
 * listeners without the collection holding them strongly. The manager is created and registered on
 * first use, and Subscribe and Unsubscribe add and remove listeners. The base class calls
 * StartListening when a source gets its first listener and StopListening after its last listener
 * is gone.
 */
using System;
using System.ComponentModel;
using System.Windows;

public class WeakPropertyChangedManager<TSource> : WeakEventManager where TSource : INotifyPropertyChanged
{
    public WeakPropertyChangedManager() { }

    #region WeakEventManager Stuff

    private static WeakPropertyChangedManager<TSource> CurrentManager
    {
        get
        {
            Type managerType = typeof(WeakPropertyChangedManager<TSource>);
            WeakPropertyChangedManager<TSource> manager = (WeakPropertyChangedManager<TSource>)GetCurrentManager(managerType);

            // at first use, create and register a new manager
            if (manager == null)
            {
                manager = new WeakPropertyChangedManager<TSource>();
                SetCurrentManager(managerType, manager);
            }

            return manager;
        }
    }

    public static void Subscribe(NotifyingCollection<TSource> source, IWeakEventListener listener)
    {
        CurrentManager.ProtectedAddListener(source, listener);
    }

    public static void Unsubscribe(NotifyingCollection<TSource> source, IWeakEventListener listener)
    {
        CurrentManager.ProtectedRemoveListener(source, listener);
    }

    protected override void StartListening(object source)
    {
        ((NotifyingCollection<TSource>)source).Cleared += Source_EventHandler;
    }

    protected override void StopListening(object source)
    {
        ((NotifyingCollection<TSource>)source).Cleared -= Source_EventHandler;
    }
    private void Source_EventHandler(object sender, EventArgs e)
    {
        // DeliverEvent passes the sender and arguments to the ReceiveWeakEvent of each listener
        // that is still alive, together with this manager's type.
        this.DeliverEvent(sender, e);
    }
    #endregion

}
