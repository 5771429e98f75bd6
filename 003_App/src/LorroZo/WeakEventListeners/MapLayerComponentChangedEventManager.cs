/*
 * Relays extent changes of a MapLayerComponentBase to WPF weak-event listeners, so subscribers are
 * held weakly and can be collected without unsubscribing. The static AddListener and
 * RemoveListener go through one manager per thread. The base class calls StartListening when a
 * component gets its first listener and StopListening once none remain, and ComponentChangeEvent
 * hands every change to DeliverEvent.
 */
using System;
using System.Windows;

namespace LorroZo.WeakEventListeners
{
    public sealed class MapLayerComponentChangedEventManager : WeakEventManager
    {
        public MapLayerComponentChangedEventManager()
        {
        }

        private static MapLayerComponentChangedEventManager GetCurrentManager()
        {
            var managerType = typeof(MapLayerComponentChangedEventManager);
            var manager = (MapLayerComponentChangedEventManager)GetCurrentManager(managerType);
            // create and register a new manager if there is none for the current thread
            if (manager == null)
            {
                manager = new MapLayerComponentChangedEventManager();
                SetCurrentManager(managerType, manager);
            }

            return manager;
        }

        public static void AddListener(
            MapLayerComponentBase source, IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(
            MapLayerComponentBase source, IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedRemoveListener(source, listener);
        }

        protected override void StartListening(object source)
        {
            ((MapLayerComponentBase)source).AddExtentChangedHandler(new EventHandler<EventArgs>(ComponentChangeEvent));
        }

        /// <summary>
        /// A fresh delegate is passed here; it equals the one given to AddExtentChangedHandler
        /// because both have the same target and method.
        /// </summary>
        protected override void StopListening(object source)
        {
            ((MapLayerComponentBase)source).RemoveExtentChangedHandler(new EventHandler<EventArgs>(ComponentChangeEvent));
        }

        void ComponentChangeEvent(object sender, System.EventArgs s)
        {
            DeliverEvent(sender, s);
        }
    }
}
