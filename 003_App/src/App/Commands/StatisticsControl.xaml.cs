namespace App.Commands
{
    /// <summary>
    ///     Interaction logic for StatisticsControl.xaml
    /// </summary>
    public sealed partial class PlaceholderView
    {
        /// <summary>
        /// An empty view with no behaviour of its own.
        /// </summary>
        public PlaceholderView()
        {
            InitializeComponent();
        }
    }
}
