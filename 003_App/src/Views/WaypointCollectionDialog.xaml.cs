/*
 * Dialog that selects the name text on load, lists palette colours, and returns true when OK is
 * clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace Views
{
	/// <summary>
	/// Interaction logic for WaypointCollectionDialog.xaml
	/// </summary>
	public sealed partial class WaypointCollectionDialog : Window
	{
		public WaypointCollectionDialog()
		{
			InitializeComponent();
			Loaded += (s, r) => { tbName.SelectAll(); tbName.Focus(); };
			cbColour.ItemsSource = WaypointIconCache.Palette;
		}

		private void OnOk(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult closes a modal window.
			DialogResult = true;
		}
	}
}
