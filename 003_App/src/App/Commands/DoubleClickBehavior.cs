/*
 * Attaches an ICommand to a ListViewItem in XAML and runs it when the item is double-clicked. The
 * property-changed callback manages the MouseDoubleClick subscription, and the static handler
 * reads the command back from the clicked element at click time.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace App.Commands
{
    public sealed class DoubleClickBehavior
    {
        public DoubleClickBehavior()
        {
        }

        /// <summary>
        /// Any element accepts the value, but only a ListViewItem gets a double-click handler from
        /// the callback below.
        /// </summary>
        public static DependencyProperty DoubleClickCommandProperty = DependencyProperty.RegisterAttached(StringTable.Get(-543130476), typeof(System.Windows.Input.ICommand), typeof(DoubleClickBehavior), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(DoubleClickBehavior.OnDoubleClickChanged)));

        public static void SetDoubleClick(DependencyObject element, ICommand value)
        {
            element.SetValue(DoubleClickCommandProperty, value);
        }

        public static ICommand GetDoubleClick(DependencyObject element)
        {
            return (System.Windows.Input.ICommand)element.GetValue(DoubleClickCommandProperty);
        }

        private static void OnDoubleClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListViewItem listViewItem = d as ListViewItem;
            if (listViewItem != null)
            {
                // Subscribes only on the change from null to a command; swapping one command for
                // another keeps the existing handler, which then runs the new command because it
                // reads the value on each click.
                if (e.NewValue != null && e.OldValue == null)
                {
                    listViewItem.MouseDoubleClick += new MouseButtonEventHandler(DoubleClickBehavior.OnMouseDoubleClick);
                    return;
                }
                if (e.NewValue == null && e.OldValue != null)
                {
                    // Removal works with a fresh delegate because delegates to the same static
                    // method compare equal.
                    listViewItem.MouseDoubleClick -= new MouseButtonEventHandler(DoubleClickBehavior.OnMouseDoubleClick);
                }
            }
        }

        private static void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The command runs with a null parameter, and CanExecute is not consulted first.
            ICommand command = (ICommand)((UIElement)sender).GetValue(DoubleClickBehavior.DoubleClickCommandProperty);
            command.Execute(null);
        }
    }
}
