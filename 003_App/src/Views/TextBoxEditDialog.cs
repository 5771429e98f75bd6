/*
 * When the control is loaded, its text box gets focus with all of its text selected, so typing
 * replaces the current value.
 */
using System.Windows;
using System.Windows.Controls;

namespace Views {
    /// <summary>
    /// Interaction logic for TextBoxEditDialog.xaml
    /// </summary>
    public sealed partial class TextBoxEditDialog : UserControl
    {
        public TextBoxEditDialog()
        {
            InitializeComponent();
            Loaded += TextEditDialog_Loaded;

        }

        void TextEditDialog_Loaded(object sender, RoutedEventArgs e)
        {
            textbox.SelectAll();
            textbox.Focus();
        }
    }
}
