/*
 * Relays style updates of a LayerContext to WPF weak-event listeners, so subscribers are held
 * weakly and can be collected without unsubscribing. The static AddListener and RemoveListener
 * route through one manager per thread. The base class calls StartListening when a context gets
 * its first listener and StopListening once none remain, and StyleUpdatedEvent hands each update
 * to DeliverEvent.
 */
using System;
using System.Windows;
using LorroZo.ViewModels;

namespace LorroZo.WeakEventListeners
{
    public sealed class VectorStyleUpdatedEventManager : WeakEventManager
    {
        public VectorStyleUpdatedEventManager()
        {
        }

        private static VectorStyleUpdatedEventManager GetCurrentManager()
        {
            var managerType = typeof(VectorStyleUpdatedEventManager);
            var manager = (VectorStyleUpdatedEventManager)GetCurrentManager(managerType);
            // create and register a new manager if there is none for the current thread
            if (manager == null)
            {
                manager = new VectorStyleUpdatedEventManager();
                SetCurrentManager(managerType, manager);
            }

            return manager;
        }

        public static void AddListener(
            LayerContext source, IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(
            LayerContext source, IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedRemoveListener(source, listener);
        }

        protected override void StartListening(object source)
        {
            ((LayerContext)source).AddStyleUpdatedHandler(new EventHandler<EventArgs>(StyleUpdatedEvent));
        }

        /// <summary>
        /// A fresh delegate is passed here; it equals the one given to AddStyleUpdatedHandler
        /// because both share target and method.
        /// </summary>
        protected override void StopListening(object source)
        {
            ((LayerContext)source).RemoveStyleUpdatedHandler(new EventHandler<EventArgs>(StyleUpdatedEvent));
        }

        void StyleUpdatedEvent(object sender, System.EventArgs s)
        {
            DeliverEvent(sender, s);
        }
    }
}
