/*
 * Builds the control from its XAML and attaches a Loaded handler whose body is empty, so loading
 * runs no further code.
 */
namespace Views {
    /// <summary>
    /// ContentHostView
    /// </summary>
    public sealed partial class ContentHostView : System.Windows.Controls.UserControl {

        public ContentHostView() {
            this.InitializeComponent();

            this.Loaded += ContentHostView_Loaded;
        }

        private void ContentHostView_Loaded(object sender, System.Windows.RoutedEventArgs e) {
        }
    }
}
