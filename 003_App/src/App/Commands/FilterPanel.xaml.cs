using System.Windows;
using System.Windows.Controls;

namespace App.Commands
{
	/// <summary>
	/// Interaction logic for FilterPanel.xaml
	/// </summary>
	public sealed partial class FilterPanel : UserControl
	{
		public FilterPanel()
		{
			// Creates the Items view; that field stays null until this runs.
			this.InitializeComponent();
		}
	}
}
