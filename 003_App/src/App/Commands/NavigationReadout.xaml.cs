/*
 * Shows position, heading, speed and depth text. The strings from the given PositionInfo are
 * copied once when the control is built, so later changes to that object do not show here.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Commands
{
    /// <summary>
    /// Interaction logic for NavigationReadout.xaml
    /// </summary>
    public sealed partial class NavigationReadout : UserControl
    {
        public NavigationReadout(PositionInfo obj)
        {
            InitializeComponent();

            LatitudeText.Text = obj.LatitudeString;
            LongitudeText.Text = obj.LongitudeString;
            HeadingText.Text = obj.HeadingString;
            SpeedText.Text = obj.SpeedString;
            DepthText.Text = obj.DepthString;

        }
    }
}
