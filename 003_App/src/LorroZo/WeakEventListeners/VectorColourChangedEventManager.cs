/*
 * Relays colour changes of a ColourSelectorViewModel to WPF weak-event listeners, so a subscriber
 * is held weakly and can be collected without unsubscribing. The static AddListener and
 * RemoveListener use one manager per thread. The base class calls StartListening when a selector
 * gets its first listener and StopListening once it has none left, and ColourChangedEvent forwards
 * every change through DeliverEvent.
 */
using System;
using System.Windows;
using LorroZo.ViewModels;

namespace LorroZo.WeakEventListeners
{
    public sealed class VectorColourChangedEventManager : WeakEventManager
    {
        public VectorColourChangedEventManager()
        {
        }

        private static VectorColourChangedEventManager GetCurrentManager()
        {
            var managerType = typeof(VectorColourChangedEventManager);
            var manager = (VectorColourChangedEventManager)GetCurrentManager(managerType);
            // create and register a new manager if there is none for the current thread
            if (manager == null)
            {
                manager = new VectorColourChangedEventManager();
                SetCurrentManager(managerType, manager);
            }

            return manager;
        }

        public static void AddListener(
            ColourSelectorViewModel source, IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(
            ColourSelectorViewModel source, IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedRemoveListener(source, listener);
        }

        protected override void StartListening(object source)
        {
            ((ColourSelectorViewModel)source).AddColourChangedHandler(new EventHandler<EventArgs>(ColourChangedEvent));
        }

        /// <summary>
        /// A fresh delegate is passed here; it equals the one given to AddColourChangedHandler
        /// because both have the same target and method.
        /// </summary>
        protected override void StopListening(object source)
        {
            ((ColourSelectorViewModel)source).RemoveColourChangedHandler(new EventHandler<EventArgs>(ColourChangedEvent));
        }

        void ColourChangedEvent(object sender, System.EventArgs s)
        {
            DeliverEvent(sender, s);
        }
    }
}
