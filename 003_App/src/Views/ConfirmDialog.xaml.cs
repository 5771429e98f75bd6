using System.Windows;

namespace Views
{
    /// <summary>
    /// Asks the user to confirm, shown with a MessageDialogText as its DataContext. ShowDialog
    /// returns true for OK, false when cancelled or closed.
    /// </summary>
    public partial class ConfirmDialog : Window
    {
        public ConfirmDialog()
        {
            InitializeComponent();
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
