/*
 * Builds the window from its markup, then after the first load switches sizing to manual so later
 * content changes no longer resize it.
 */
using System.Windows;

namespace AssetViews
{
    public sealed partial class ListDialogWindow
    {
        public ListDialogWindow()
        {
            InitializeComponent();

            Loaded += (s, e) =>
            {
                SizeToContent = SizeToContent.Manual;
            };
        }
    }
}
