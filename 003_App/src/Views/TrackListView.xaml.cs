/*
 * Before the document list's context menu opens, copies its selection into the view model's
 * SelectedItems and asks the view model to build the menu.
 */
using System.Windows;
using System.Windows.Controls;

namespace Views
{
	/// <summary>
	/// Interaction logic for TrackListView.xaml
	/// </summary>
	public sealed partial class TrackListView : UserControl
	{
        public TrackListView()
        {
            InitializeComponent();
		}

		private void ListView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			var vm = DataContext as TrackListViewModel;
			if(vm!=null)
			{
				vm.SelectedItems.Clear();

				foreach (MeasurementUnitsViewModel Item in lvDocuments.SelectedItems)
				{
					vm.SelectedItems.Add(Item);
				}

				// Runs once for the whole selection, after the copy.
				vm.BuildContextMenu();

			}
		}
	}
}
