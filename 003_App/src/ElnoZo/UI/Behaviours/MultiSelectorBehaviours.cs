/*
 * Keeps a bound IList in step with the SelectedItems of a MultiSelector or ListBox through an
 * attached property. Setting the property runs a change callback that first detaches any earlier
 * manager. It then creates a per-element SynchronizationManager, stores it in a second, private
 * attached property, and attaches it. Attach reads the bound list back from the element and starts
 * a CollectionSynchronizer over that list and the control's SelectedItems. Detach stops that
 * synchronizer.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ElnoZo.UI.Behaviours
{
    public static class MultiSelectorBehaviours
    {
        /// <summary>
        /// Public attached property that holds the list to keep in step. On a Selector that is
        /// neither a MultiSelector nor a ListBox, Attach throws InvalidOperationException. On an
        /// element that is not a Selector, the value is stored but no manager is created.
        /// </summary>
        public static readonly DependencyProperty SynchronizedSelectedItems = DependencyProperty.RegisterAttached(
            "SynchronizedSelectedItems",
            typeof(IList),
            typeof(MultiSelectorBehaviours),
            new PropertyMetadata(OnSynchronizedSelectedItemsChanged));

        /// <summary>
        /// Private attached property holding each element's manager, so a later change of the bound
        /// list can find the manager and detach it.
        /// </summary>
        private static readonly DependencyProperty synchronizationManagerProperty =
            DependencyProperty.RegisterAttached("SynchronizationManager",
                                                typeof(SynchronizationManager),
                                                typeof(MultiSelectorBehaviours),
                                                new PropertyMetadata(null));

        public static IList GetSynchronizedSelectedItems(DependencyObject dependencyObject)
        {
            return (IList)dependencyObject.GetValue(SynchronizedSelectedItems);
        }

        public static void SetSynchronizedSelectedItems(DependencyObject dependencyObject, IList value)
        {
            dependencyObject.SetValue(SynchronizedSelectedItems, value);
        }

        private static SynchronizationManager GetSynchronizationManager(DependencyObject dependencyObject)
        {
            return (SynchronizationManager)dependencyObject.GetValue(synchronizationManagerProperty);
        }

        private static void SetSynchronizationManager(DependencyObject dependencyObject, SynchronizationManager value)
        {
            dependencyObject.SetValue(synchronizationManagerProperty, value);
        }

        private static void OnSynchronizedSelectedItemsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // The old manager is detached and cleared before the new value is handled, so a new
            // list gets its own synchronizer. Setting the property to null only stops the old one.
            if (e.OldValue != null)
            {
                GetSynchronizationManager(o).Detach();
                SetSynchronizationManager(o, null);
            }

            var list = e.NewValue as IList;
            var selector = o as Selector;
            if (list != null && selector != null)
            {
                // Reuses a manager already stored on the element; otherwise it creates one and
                // stores it before attaching.
                var manager = GetSynchronizationManager(o);
                if (manager == null)
                {
                    manager = new SynchronizationManager(selector);
                    SetSynchronizationManager(o, manager);
                }
                manager.Attach();
            }
        }

        /// <summary>
        /// Ties one Selector to its synchronizer. task holds the running CollectionSynchronizer
        /// from Attach until Detach.
        /// </summary>
        private sealed class SynchronizationManager
        {
            private readonly Selector selector;
            private CollectionSynchronizer task;

            internal SynchronizationManager(Selector selector)
            {
                this.selector = selector;
            }

            public void Attach()
            {
                // Reads the list from the attached property instead of taking it as an argument,
                // so it sees the value the change callback has just stored.
                var syncList = GetSynchronizedSelectedItems(selector);
                if (syncList != null)
                {
                    task = new CollectionSynchronizer(syncList, GetSelectedItems(selector));
                    task.StartSynchronizing();
                }
            }

            public void Detach()
            {
                task.StopSynchronizing();
            }

            /// <summary>
            /// MultiSelector is tested first, then ListBox, because ListBox is not a MultiSelector.
            /// Any other Selector, such as a ComboBox, throws here.
            /// </summary>
            public static IList GetSelectedItems(Selector selector)
            {
                if (selector is MultiSelector)
                    return ((MultiSelector)selector).SelectedItems;
                if (selector is ListBox)
                    return ((ListBox)selector).SelectedItems;
                throw new InvalidOperationException(
                    "Selector is an unsupported type. Be sure to use a subclass of MultiSelector or a ListBox.");
            }
        }
    }
}
