/*
 * Code-behind for the background image view: it builds the XAML-defined control and has
 * toggle-button handlers for click, checked and data-transfer events that read the button's
 * checked state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace AssetViews
{
    /// <summary>
    /// Interaction logic for BackgroundImageView.xaml
    /// </summary>
    public sealed partial class BackgroundImageView : UserControl
    {
        
        public BackgroundImageView()
        {
            InitializeComponent();

            this.Loaded += (_, __) =>
            {
            };
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as ToggleButton;
            // A null IsChecked, which a three-state toggle reports when indeterminate, is read as
            // unchecked.
            bool isChecked = checkbox.IsChecked.HasValue ? checkbox.IsChecked.Value : false;
           
        }

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// This overload takes DataTransferEventArgs, the argument type of binding TargetUpdated
        /// and SourceUpdated events, so it can be attached to those events.
        /// </summary>
        private void ToggleButton_Checked(object sender, DataTransferEventArgs e)
        {
            var checkbox = sender as ToggleButton;
            bool isChecked = checkbox.IsChecked.HasValue ? checkbox.IsChecked.Value : false;
            
        }
    }
}
