/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
namespace Views 
{
    public sealed partial class BlankView : UserControl
    {
        public BlankView() {
            InitializeComponent();
        }
    }
}
