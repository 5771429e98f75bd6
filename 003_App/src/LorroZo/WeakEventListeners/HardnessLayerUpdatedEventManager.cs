/*
 * Relays a HardnessLayer's HardnessLayerUpdated event to WPF weak-event listeners, so a subscriber
 * is held weakly and can be collected without unsubscribing. Callers register through the static
 * AddListener and RemoveListener, which use one manager per thread. The base class hooks a layer
 * in StartListening when it gains its first listener and unhooks it in StopListening once none
 * remain, and every update is forwarded through DeliverEvent.
 */
using System.Windows;
using LorroZo.ViewModels;

namespace LorroZo.WeakEventListeners
{
    public sealed class HardnessLayerUpdatedEventManager : WeakEventManager
    {
        public HardnessLayerUpdatedEventManager()
        {
        }

        private static HardnessLayerUpdatedEventManager GetCurrentManager()
        {
            var managerType = typeof(HardnessLayerUpdatedEventManager);
            var manager = (HardnessLayerUpdatedEventManager)GetCurrentManager(managerType);
            // create and register a new manager if there is none for the current thread
            if (manager == null)
            {
                manager = new HardnessLayerUpdatedEventManager();
                SetCurrentManager(managerType, manager);
            }

            return manager;
        }

        public static void AddListener(
           HardnessLayer source, IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(
            HardnessLayer source, IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedRemoveListener(source, listener);
        }

        protected override void StartListening(object source)
        {
            ((HardnessLayer)source).HardnessLayerUpdated += HardnessLayerUpdated;
        }

        /// <summary>
        /// -= with the same method group removes the handler added above, because delegates compare
        /// equal by target and method.
        /// </summary>
        protected override void StopListening(object source)
        {
            ((HardnessLayer)source).HardnessLayerUpdated -= HardnessLayerUpdated;
        }

        void HardnessLayerUpdated(object sender, HardnessUpdatedArgs s)
        {
            DeliverEvent(sender, s);
        }
    }
}
