/*
 * Relays a BottomHardnessSource's HardnessUpdated event to WPF weak-event listeners, so
 * subscribers are held weakly and can be collected without unsubscribing. The static AddListener
 * and RemoveListener route through one manager per thread. The base class calls StartListening for
 * a source's first listener and StopListening once it has none left, and each update is passed to
 * DeliverEvent.
 */
using System.Windows;

namespace LorroZo.WeakEventListeners
{
    public sealed class HardnessUpdatedEventManager : WeakEventManager
    {
        public HardnessUpdatedEventManager()
        {
        }

        private static HardnessUpdatedEventManager GetCurrentManager()
        {
            var managerType = typeof(HardnessUpdatedEventManager);
            var manager = (HardnessUpdatedEventManager)GetCurrentManager(managerType);
            // create and register a new manager if there is none for the current thread
            if (manager == null)
            {
                manager = new HardnessUpdatedEventManager();
                SetCurrentManager(managerType, manager);
            }

            return manager;
        }

        public static void AddListener(
            BottomHardnessSource source, IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(
            BottomHardnessSource source, IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedRemoveListener(source, listener);
        }

        protected override void StartListening(object source)
        {
            ((BottomHardnessSource)source).HardnessUpdated += HardnessUpdated;
        }

        /// <summary>
        /// Removing with the same method group detaches the handler added above, since delegates
        /// compare by target and method.
        /// </summary>
        protected override void StopListening(object source)
        {
            ((BottomHardnessSource)source).HardnessUpdated -= HardnessUpdated;
        }

        void HardnessUpdated(object sender, HardnessUpdatedArgs s)
        {
            DeliverEvent(sender, s);
        }
    }
}
