/*
 * Code-behind for a window that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
namespace Views 
{
    public sealed partial class BlankWindow : Window
    {
        public BlankWindow() {
            InitializeComponent();
        }
    }
}
