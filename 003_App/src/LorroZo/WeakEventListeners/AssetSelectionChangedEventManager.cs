/*
 * Relays an AssetSelectionManager's selection changes to WPF weak-event listeners, so subscribers
 * are held weakly and can be collected without unsubscribing. The static AddListener and
 * RemoveListener go through one manager per thread. The base class calls StartListening when a
 * source gets its first listener and StopListening once it has none left, and SelectedEvent passes
 * each raised event to DeliverEvent.
 */
using System;
using System.Windows;
using LorroZo.ViewModels;


namespace LorroZo.WeakEventListeners
{
    public sealed class AssetSelectionChangedEventManager : WeakEventManager
    {
        public AssetSelectionChangedEventManager()
        {
        }

        private static AssetSelectionChangedEventManager GetCurrentManager()
        {
            var managerType = typeof(AssetSelectionChangedEventManager);
            var manager = (AssetSelectionChangedEventManager)GetCurrentManager(managerType);
            // create and register a new manager if there is none for the current thread
            if (manager == null)
            {
                manager = new AssetSelectionChangedEventManager();
                SetCurrentManager(managerType, manager);
            }

            return manager;
        }
        public static void AddListener(
            AssetSelectionManager source, IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(
            AssetSelectionManager source, IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedRemoveListener(source, listener);
        }

        protected override void StartListening(object source)
        {
            ((AssetSelectionManager)source).AddSelectionChanged(new EventHandler<ItemSelectionArgs>(SelectedEvent));
        }

        /// <summary>
        /// A fresh delegate is passed here; it equals the one added in StartListening because both
        /// have the same target and method.
        /// </summary>
        protected override void StopListening(object source)
        {
            ((AssetSelectionManager)source).RemoveSelectionChanged(new EventHandler<ItemSelectionArgs>(SelectedEvent));
        }

        /// <summary>
        /// Declared with EventArgs, because a method group with a less derived parameter type still
        /// converts to EventHandler&lt;ItemSelectionArgs&gt;.
        /// </summary>
        void SelectedEvent(object sender, EventArgs s)
        {
            this.DeliverEvent(sender, s);
        }

    }
}
