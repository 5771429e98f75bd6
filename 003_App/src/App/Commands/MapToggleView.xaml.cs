/*
 * Code-behind for a WPF user control. The constructor loads the markup, and three handlers take
 * routed or data-transfer events from a toggle button. Two of them reduce its three-state
 * IsChecked to a bool, reading the indeterminate null as false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace App.Commands
{
    public sealed partial class MapToggleView : System.Windows.Controls.UserControl
    {
        public MapToggleView()
        {
            this.InitializeComponent();

            this.Loaded += (s, e) =>
            {
            };
        }

        private void lcn(object __c, System.Windows.RoutedEventArgs __d)
        {
            bool isChecked = ((__c as System.Windows.Controls.Primitives.ToggleButton).IsChecked == null) ? false : (__c as System.Windows.Controls.Primitives.ToggleButton).IsChecked.Value;
        }

        private void lco(object __c, System.Windows.RoutedEventArgs __d)
        {
        }

        /// <summary>
        /// DataTransferEventArgs is the argument type of a binding's source or target update
        /// events.
        /// </summary>
        private void lcp(object __c, System.Windows.Data.DataTransferEventArgs __d)
        {
            bool isChecked = ((__c as System.Windows.Controls.Primitives.ToggleButton).IsChecked == null) ? false : (__c as System.Windows.Controls.Primitives.ToggleButton).IsChecked.Value;
        }
    }
}
