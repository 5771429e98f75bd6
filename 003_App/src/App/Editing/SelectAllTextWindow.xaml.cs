/*
 * A WPF window that, once loaded, selects all of InputBox's contents and gives it keyboard focus.
 */
namespace App.Editing
{
    using System.Windows;

    public sealed partial class SelectAllTextWindow : Window
    {
        public SelectAllTextWindow()
        {
            // Builds the controls from the XAML markup, so InputBox exists before the Loaded
            // handler uses it.
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InputBox.SelectAll();
            InputBox.Focus();
        }
    }
}
