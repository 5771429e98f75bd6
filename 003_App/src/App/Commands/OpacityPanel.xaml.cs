/*
 * Code-behind for a WPF user control that loads its XAML content and subscribes a handler with an
 * empty body to its Loaded event.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Commands
{
    public sealed partial class OpacityPanel : UserControl
    {
        public OpacityPanel()
        {
            InitializeComponent();
            this.Loaded += OpacityPanel_Loaded;
        }

        void OpacityPanel_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
