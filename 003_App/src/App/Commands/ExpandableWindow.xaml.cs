/*
 * A dialog whose tab area stays hidden until a toggle is checked; its size when loaded becomes
 * both its minimum size and the size it returns to when collapsed.
 */
using System.Windows;
namespace App.Commands
{
	public sealed partial class ExpandableWindow : Window
{
		public ExpandableWindow()
		{
			InitializeComponent();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			contentHost.inputBox.SelectAll();
			contentHost.inputBox.Focus();
			// The loaded size is recorded here so that the collapse branch can restore exactly the
			// starting size.
			MinHeight = base.Height;
			MinWidth = base.Width;
		}

		private void OnExpandToggleClick(object sender, RoutedEventArgs e)
		{
			if (expandToggle.IsChecked == true)
			{
				base.Height = 500.0;
				mainTabs.Visibility = Visibility.Visible;
			}
			else
			{
				base.Height = MinHeight;
				base.Width = MinWidth;
				mainTabs.Visibility = Visibility.Collapsed;
			}
		}
}

}
