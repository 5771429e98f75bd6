/*
 * Shows a fixed snapshot of boat readings: the constructor copies six preformatted strings from
 * the given ChannelInfo into named text controls once, with no binding, so later changes to that
 * object do not update the panel.
 */
using System.Windows.Controls;

namespace App.Commands
{
    public sealed partial class BoatStatsPanel : UserControl
    {
        public BoatStatsPanel(ChannelInfo boatStatsViewModel)
        {
            // Must run before the assignments below, because it creates the named text controls
            // they fill.
            this.InitializeComponent();
            this.latitudeText.Text = boatStatsViewModel.LatitudeString;
            this.longitudeText.Text = boatStatsViewModel.LongitudeString;
            this.courseText.Text = boatStatsViewModel.CourseString;
            this.headingText.Text = boatStatsViewModel.HeadingString;
            this.speedText.Text = boatStatsViewModel.SpeedString;
            this.depthText.Text = boatStatsViewModel.DepthString;
        }
    }
}
