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

        /// <summary>
        /// Sets the header text directly, for callers that show the dialog without a view model.
        /// </summary>
        public void SetTitle(string header)
        {
            HeaderText.Text = header;
        }

        public void SetSubtitle(string message)
        {
            MessageText.Text = message;
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
