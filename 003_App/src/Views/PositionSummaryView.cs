/*
 * Shows position, course, heading, speed and depth as text copied once from the view model's
 * formatted strings; InitializeComponent must run first so the named text elements exist.
 */
namespace Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    
    public sealed partial class PositionSummaryView : System.Windows.Controls.UserControl
    {
        public PositionSummaryView(SonarViewerViewModel viewModel)
        {
            InitializeComponent();
            LatitudeText.Text = viewModel.LatitudeString;
            LongitudeText.Text = viewModel.LongitudeString;
            CourseText.Text = viewModel.CourseString;
            HeadingText.Text = viewModel.HeadingString;
            SpeedText.Text = viewModel.SpeedString;
            DepthText.Text = viewModel.DepthString;
        }
    }
}
