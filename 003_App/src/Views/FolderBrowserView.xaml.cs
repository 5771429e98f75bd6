/*
 * Before the folder list's context menu opens, mirrors the list's selection into the view model's
 * SelectedItems, then has each selected node build its own context menu.
 */
using System.Windows;
using System.Windows.Controls;

namespace Views
{
	/// <summary>
	/// Interaction logic for FolderBrowserView.xaml
	/// </summary>
	public sealed partial class FolderBrowserView : UserControl
	{

        public FolderBrowserView()
        {
            InitializeComponent();
        }

		private void ListView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			var vm = DataContext as FolderBrowserModel;
			if (vm != null)
			{
				// Clearing first drops nodes left from an earlier opening.
				vm.SelectedItems.Clear();

				foreach (TreeNodeViewModel item in lvFolders.SelectedItems)
				{
					vm.SelectedItems.Add(item);
				}

				foreach (TreeNodeViewModel node in vm.SelectedItems)
				{
					node.CreateContextMenu();
				}
			}
		}

    }
}
