using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace App.Imaging
{
    public sealed class StayOpenPopup : Popup
    {
        public StayOpenPopup()
        {
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Check if the popup was open before the click
            bool wasOpen = IsOpen;
            // The base handler may close the popup, so the open state is compared before and after
            // it runs.
            base.OnPreviewMouseLeftButtonDown(e);

            // If the popup was open before and is now closed, this was a click outside
            if (wasOpen && !IsOpen)
            {
                // This click was intended to close the popup, so we don't want it to propagate
                e.Handled = true;
            }
        }
    }
}
