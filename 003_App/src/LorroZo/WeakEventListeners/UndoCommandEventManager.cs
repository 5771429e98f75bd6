/*
 * Relays an UndoRedoManager's changed notifications to WPF weak-event listeners, so subscribers
 * are held weakly and can be collected without unsubscribing. The static AddListener and
 * RemoveListener route through one manager per thread. The base class calls StartListening when a
 * manager gets its first listener and StopListening once none remain, and CommandExecuted passes
 * each notification to DeliverEvent.
 */
using System;
using System.Windows;

namespace LorroZo.WeakEventListeners
{
    public sealed class UndoCommandEventManager : WeakEventManager
    {
        public UndoCommandEventManager()
        {
        }

        private static UndoCommandEventManager GetCurrentManager()
        {
            var managerType = typeof(UndoCommandEventManager);
            var manager = (UndoCommandEventManager)GetCurrentManager(managerType);
            // create and register a new manager if there is none for the current thread
            if (manager == null)
            {
                manager = new UndoCommandEventManager();
                SetCurrentManager(managerType, manager);
            }

            return manager;
        }

        public static void AddListener(
            UndoRedoManager source, IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(
            UndoRedoManager source, IWeakEventListener listener)
        {
            GetCurrentManager().ProtectedRemoveListener(source, listener);
        }

        protected override void StartListening(object source)
        {
            ((UndoRedoManager)source).AddChangedHandler(new EventHandler<LayerChangedEventArgs>(CommandExecuted));
        }

        protected override void StopListening(object source)
        {
            ((UndoRedoManager)source).RemoveChangedHandler(new EventHandler<LayerChangedEventArgs>(CommandExecuted));
        }

        /// <summary>
        /// Declared with EventArgs, because a method group with a less derived parameter type still
        /// converts to EventHandler&lt;LayerChangedEventArgs&gt;.
        /// </summary>
        void CommandExecuted(object sender, System.EventArgs s)
        {
            DeliverEvent(sender, s);
        }
    }
}
