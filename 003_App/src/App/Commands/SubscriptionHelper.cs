using System;
using System.Windows;

namespace App.Commands
{
    /// <summary>
    /// Weak event manager for VisualComponentItemChangedEvent, so a surface listening to a provider
    /// keeps neither alive.
    /// </summary>
    internal sealed class SubscriptionHelper : WeakEventManager
    {
        private static SubscriptionHelper CurrentManager
        {
            get
            {
                Type managerType = typeof(SubscriptionHelper);
                SubscriptionHelper manager = (SubscriptionHelper)GetCurrentManager(managerType);
                if (manager == null)
                {
                    manager = new SubscriptionHelper();
                    SetCurrentManager(managerType, manager);
                }
                return manager;
            }
        }

        public static void Subscribe(IVisualComponentEvents source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void Unsubscribe(IVisualComponentEvents source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        protected override void StartListening(object source)
        {
            ((IVisualComponentEvents)source).VisualComponentItemChangedEvent += OnVisualComponentItemChanged;
        }

        protected override void StopListening(object source)
        {
            ((IVisualComponentEvents)source).VisualComponentItemChangedEvent -= OnVisualComponentItemChanged;
        }

        private void OnVisualComponentItemChanged(object sender, AssetListEventArgs args)
        {
            DeliverEvent(sender, args);
        }
    }
}
