/*
 * A user control whose text box, once loaded, has all its text selected and holds keyboard focus,
 * so typing replaces the existing text at once.
 */
using System.Windows.Controls;

namespace App.Commands {
    /// <summary>
    /// Interaction logic for SelectAllTextBoxControl.xaml
    /// </summary>
    public sealed partial class SelectAllTextBoxControl : UserControl {
        public SelectAllTextBoxControl() {
            InitializeComponent();
            Loaded += SelectAllTextBoxControl_Loaded;
        }

        private void SelectAllTextBoxControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            nameTextBox.SelectAll();
            nameTextBox.Focus();
        }
    }
}
