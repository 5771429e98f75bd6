/*
 * Code-behind for a text entry control that selects all text in its range box and focuses it once
 * loaded.
 */
using System.Windows;
using System.Windows.Controls;
using DevComponents.WpfDock;


namespace App.Imaging
{
    /// <summary>
    /// Interaction logic for TextEntryControl.xaml
    /// </summary>
    public sealed partial class TextEntryControl : UserControl
    {
        public TextEntryControl()
        {
            InitializeComponent();
            this.Loaded += TextEntry_Loaded;
            
        }

        private void TextEntry_Loaded(object sender, RoutedEventArgs e)
        {
            
            // Selecting everything first means typed input replaces the whole existing value.
            RangeTextBox.SelectAll();
            RangeTextBox.Focus();
        }
    }
}
