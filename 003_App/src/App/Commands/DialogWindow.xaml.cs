/*
 * Dialog window that renders bitmaps with high-quality scaling and holds a settable caption for
 * its close button.
 */
using System.Windows;
using System.Windows.Media;

namespace App.Commands
{
    public sealed partial class DialogWindow : Window
    {
        public DialogWindow()
        {
            InitializeComponent();
            this.VisualBitmapScalingMode = BitmapScalingMode.HighQuality;
        }

        public string CloseButtonText { get; set; }
    }
}
