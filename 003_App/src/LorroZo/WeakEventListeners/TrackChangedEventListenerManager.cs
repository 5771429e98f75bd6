/*
 * Relays an ITrackChangeSource's TrackChanged event to WPF weak-event listeners, so a subscriber
 * is held weakly and can be collected without unsubscribing. The static AddListener and
 * RemoveListener use one manager per thread. The base class calls StartListening for a source's
 * first listener and StopListening once it has none left, and TrackChanged forwards each event
 * through DeliverEvent.
 */
using System.Windows;

namespace LorroZo.WeakEventListeners
{
    public sealed class TrackChangedEventListenerManager : WeakEventManager
    {
        public TrackChangedEventListenerManager()
        {
        }

        private static TrackChangedEventListenerManager GetCurrentManager()
        {
            var managerType = typeof(TrackChangedEventListenerManager);
            var manager = (TrackChangedEventListenerManager)GetCurrentManager(managerType);
            // create and register a new manager if there is none for the current thread
            if (manager == null)
            {
                manager = new TrackChangedEventListenerManager();
                SetCurrentManager(managerType, manager);
            }

            return manager;
        }

        public static void AddListener(
            ITrackChangeSource source, IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(
            ITrackChangeSource source, IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedRemoveListener(source, listener);
        }

        protected override void StartListening(object source)
        {
            ((ITrackChangeSource)source).TrackChanged += TrackChanged;
        }

        /// <summary>
        /// -= with the same method group removes the handler added above, since delegates compare
        /// by target and method.
        /// </summary>
        protected override void StopListening(object source)
        {
            ((ITrackChangeSource)source).TrackChanged -= TrackChanged;
        }

        void TrackChanged(object sender, System.EventArgs s)
        {
            DeliverEvent(sender, s);
        }
    }
}
