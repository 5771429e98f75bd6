// Stand-in for DevComponents.WpfDock.CancelSourceRoutedEventArgs: routed event data a handler can cancel.
using System.Windows;

namespace DevComponents.WpfDock
{
    public class CancelSourceRoutedEventArgs : RoutedEventArgs
    {
        public bool Cancel { get; set; }
    }
}
