using System.Windows;

namespace Views
{
    /// <summary>
    /// A message box shown with a MessageDialogViewModel as its DataContext. ShowDialog returns
    /// true when closed with the close button, false when cancelled.
    /// </summary>
    public partial class MessageDialog : Window
    {
        public MessageDialog()
        {
            InitializeComponent();
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
