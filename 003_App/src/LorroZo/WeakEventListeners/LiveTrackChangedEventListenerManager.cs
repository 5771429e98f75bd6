/*
 * Relays an ITrackSeries's LiveTrackChanged event to WPF weak-event listeners, so a subscriber is
 * held weakly and can be collected without unsubscribing. The static AddListener and
 * RemoveListener use one manager per thread. The base class calls StartListening when a series
 * gets its first listener and StopListening once it has none left, and OnLiveTrackChanged forwards
 * each event through DeliverEvent.
 */
using System.Windows;
using LorroZo.ViewModels;

namespace LorroZo.WeakEventListeners
{
    public sealed class LiveTrackChangedEventListenerManager : WeakEventManager
    {
        public LiveTrackChangedEventListenerManager()
        {
        }

        private static LiveTrackChangedEventListenerManager GetCurrentManager()
        {
            var managerType = typeof(LiveTrackChangedEventListenerManager);
            var manager = (LiveTrackChangedEventListenerManager)GetCurrentManager(managerType);
            // create and register a new manager if there is none for the current thread
            if (manager == null)
            {
                manager = new LiveTrackChangedEventListenerManager();
                SetCurrentManager(managerType, manager);
            }

            return manager;
        }

        public static void AddListener(
            ITrackSeries source, IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(
            ITrackSeries source, IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedRemoveListener(source, listener);
        }

        protected override void StartListening(object source)
        {
            ((ITrackSeries)source).LiveTrackChanged += OnLiveTrackChanged;
        }

        /// <summary>
        /// -= with the same method group detaches the handler added above, because delegates
        /// compare equal by target and method.
        /// </summary>
        protected override void StopListening(object source)
        {
            ((ITrackSeries)source).LiveTrackChanged -= OnLiveTrackChanged;
        }

        void OnLiveTrackChanged(object sender, System.EventArgs s)
        {
            DeliverEvent(sender, s);
        }
    }
}
