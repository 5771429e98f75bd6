/*
 * Before the list's context menu opens, copies the list's selected entries into the view model and
 * has it rebuild the menu.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Commands
{
	/// <summary>
	/// Interaction logic for ItemsView.xaml
	/// </summary>
	public sealed partial class ItemsView : UserControl
	{
		public ItemsView()
		{
			this.InitializeComponent();
		}

		private void Control_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			if (this.DataContext is ItemsViewModel vm)
			{
				vm.ContextMenu = null;
				// Cleared first so the rebuilt menu reflects only the current selection.
				vm.SelectedItems.Clear();
				foreach (ListEntry item in ItemList.SelectedItems)
				{
					vm.SelectedItems.Add((ItemModel)item);
				}
				vm.UpdateMenu();
			}
		}
	}
}
