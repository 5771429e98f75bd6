using System;
using System.ComponentModel;
using System.Windows;

/// <summary>
/// A generic weak event manager for item property changes of a notifying collection.
/// </summary>
/// <typeparam name="T">The type of the collection items.</typeparam>
public sealed class ObservableWeakEventManager<T> : WeakEventManager where T : INotifyPropertyChanged
{
    public ObservableWeakEventManager()
    {
    }

    private static ObservableWeakEventManager<T> CurrentManager()
    {
        Type managerType = typeof(ObservableWeakEventManager<T>);
        // There is one manager per item type T, shared across the whole application.
        ObservableWeakEventManager<T> manager = (ObservableWeakEventManager<T>)GetCurrentManager(managerType);

        // at first use, create and register a new manager
        if (manager == null)
        {
            manager = new ObservableWeakEventManager<T>();
            SetCurrentManager(managerType, manager);
        }

        return manager;
    }

    public static void Subscribe(NotifyingCollection<T> source, IWeakEventListener listener)
    {
        CurrentManager().ProtectedAddListener(source, listener);
    }

    public static void Unsubscribe(NotifyingCollection<T> source, IWeakEventListener listener)
    {
        CurrentManager().ProtectedRemoveListener(source, listener);
    }

    /// <summary>
    /// WeakEventManager calls this for the first listener on a source and StopListening after the
    /// last one leaves, so each collection is hooked only once.
    /// </summary>
    protected override void StartListening(object source)
    {
        ((NotifyingCollection<T>)source).ItemPropertyChanged += this.OnItemPropertyChanged;
    }

    protected override void StopListening(object source)
    {
        ((NotifyingCollection<T>)source).ItemPropertyChanged -= this.OnItemPropertyChanged;
    }

    private void OnItemPropertyChanged(object sender, ValueChangedEventArgs e) => DeliverEvent(sender, e);
}
