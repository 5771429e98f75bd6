/*
 * WPF user control whose constructor only loads its markup-defined content.
 */
namespace App.Commands
{
    using System.Windows.Controls;

    public sealed partial class SliderPanel : UserControl
    {
        public SliderPanel()
        {
            // Builds the control's elements from its paired XAML markup.
            this.InitializeComponent();
        }
    }
}
