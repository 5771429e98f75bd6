/*
 * Adapts a typed handler to WPF's weak event listener interface. Events whose arguments are not of
 * the expected type are reported as unhandled and do not reach the handler.
 */
using System;
using System.Windows;

public sealed class WeakEventListener<TEventArgs> : IWeakEventListener where TEventArgs : EventArgs
{
    private readonly EventHandler<TEventArgs> handler;

    public WeakEventListener(EventHandler<TEventArgs> handler)
    {
        this.handler = handler;
    }

    bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
        var customEventArgs = e as TEventArgs;
        if (customEventArgs == null)
        {
            return false;
        }

        this.handler(sender, customEventArgs);
        return true;
    }
}
