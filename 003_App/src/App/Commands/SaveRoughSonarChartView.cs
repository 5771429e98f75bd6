using System.Windows;

namespace App.Commands {
    /// <summary>
    /// Interaction logic for SaveRoughSonarChartView.xaml
    /// </summary>
    public sealed partial class SaveRoughSonarChartView : Window {

        #region Constructor

        public SaveRoughSonarChartView() {
            InitializeComponent();
            //Set the window to the size of the application
            //set as central to window
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Maximized is set before the window is shown, so the centered startup position has no
            // visible effect.
            WindowState = WindowState.Maximized;

            Activated += SaveRoughSonarChartView_Activated;
            
        }

        /// <summary>
        /// Every activation maximizes the window again, undoing any restore or minimize once the
        /// window regains focus.
        /// </summary>
        private void SaveRoughSonarChartView_Activated(object sender, System.EventArgs e)
        {
            WindowState = WindowState.Maximized;
        }

        #endregion
    }
}
