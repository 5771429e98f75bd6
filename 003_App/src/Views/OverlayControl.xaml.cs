using System.Windows.Controls;

namespace Views
{
    /// <summary>
    /// Overlay control whose layout is defined in markup.
    /// </summary>
    public sealed partial class OverlayControl : UserControl
    {
        public OverlayControl()
        {
            // Applies the layout declared in OverlayControl.xaml to this instance.
            InitializeComponent();
        }
    }
}
