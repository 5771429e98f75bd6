/*
 * Relays new-track-point data events from the ViewportCursorTracker instance to WPF weak-event
 * listeners. AddListener and RemoveListener take no source, because every registration uses
 * ViewportCursorTracker.GetInstance(). The tracker is reached through IEventHolder: its stored
 * handler is read, combined or stripped, and written back, rather than subscribed with +=.
 */
using System;
using System.Windows;

namespace LorroZo.WeakEventListeners
{
    public sealed class NewTrackPointEventManager : WeakEventManager
    {
        public NewTrackPointEventManager()
        {
        }
        
        private static NewTrackPointEventManager GetCurrentManager()
        {
            var managerType = typeof(NewTrackPointEventManager);
            var manager = (NewTrackPointEventManager)GetCurrentManager(managerType);
            // create and register a new manager if there is none for the current thread
            if (manager == null)
            {
                manager = new NewTrackPointEventManager();
                SetCurrentManager(managerType, manager);
            }

            return manager;
        }
        public static void AddListener(
             IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedAddListener(ViewportCursorTracker.GetInstance(), listener);
        }

        public static void RemoveListener(
            IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedRemoveListener(ViewportCursorTracker.GetInstance(), listener);
        }

        protected override void StartListening(object source)
        {
            var holder = (IEventHolder)source;
            // Delegate.Combine returns the new handler alone when the stored one is null, and the
            // result is cast back to DataEventHandler. The source must implement IEventHolder, or
            // the cast throws.
            holder.SetHandler((DataEventHandler)Delegate.Combine(holder.GetHandler(), new DataEventHandler(OnNewTrackPoint)));
        }

        protected override void StopListening(object source)
        {
            var holder = (IEventHolder)source;
            // Delegate.Remove drops the last matching entry and returns null once nothing is left,
            // which leaves the holder with no handler.
            holder.SetHandler((DataEventHandler)Delegate.Remove(holder.GetHandler(), new DataEventHandler(OnNewTrackPoint)));
        }

        void OnNewTrackPoint(object sender, ValueChangedEventArgs2 s)
        {
            DeliverEvent(sender, s);
        }
    }
}
