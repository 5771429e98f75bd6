/*
 * Builds the context-menu entries for one selected map asset, choosing them by its runtime type.
 * Spot-depth items get Delete and an Edit entry. Component view models get Copy, Cut, Delete and
 * Edit Geometry. Track points get their own entries plus one that removes their whole track
 * through the undo manager. Any other asset supplies its own entries.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using LorroZo.Models;
using LorroZo.RoutedCommands;
using LorroZo.ViewModels;
using Views;

#endregion

public sealed class ContextMenuBuilder : ContextMenuGenerator
{
	#region Fields

	/// <summary>
	/// This view model supplies the UndoManager and Model that the track-removal entry uses when it
	/// is clicked.
	/// </summary>
	private readonly ProjectMapViewModel _tcDocumentFactory;
	private readonly AssetContextMenuGenerator _contextMenuGenerator;

	#endregion

	#region Constructors and Destructors

	public ContextMenuBuilder(ProjectMapViewModel tcDocumentFactory)
		: base(tcDocumentFactory)
	{
		_tcDocumentFactory = tcDocumentFactory;
		_contextMenuGenerator = new AssetContextMenuGenerator(tcDocumentFactory);
	}

	#endregion

	/// <summary>
	/// A null asset gives an empty list, not null, so callers can enumerate the result without
	/// checking.
	/// </summary>
	protected override IEnumerable<object> SingleAssetMenuItems(SelectableItem asset)
	{
		SelectableItem mappableAsset = asset;
		IList<object> menuItems = new List<object>();
		if (mappableAsset == null)
		{
			return menuItems;
		}

		// The type tests are exclusive and checked in order, so the first match decides the whole
		// menu.
		if (mappableAsset is SpotDepthMapItem)
		{
			menuItems.Add(CommandIconCatalog.CreateMenuItem(ApplicationCommands.Delete, null));
			menuItems.Add(new Separator());
			menuItems.Add(new MenuItem
			{
				Header = StringTable.Lookup(303890814),
				Command = new RelayCommand(_ => (mappableAsset as SpotDepthMapItem).Edit()),

				Icon = new Image
				{
					Source = new BitmapImage(new Uri(StringTable.Lookup(303857730))),
					Height = 16,
					Width = 16
				}
			});
		}
		else if (mappableAsset is ComponentViewModel)
		{
			menuItems.Add(CommandIconCatalog.CreateMenuItem(ApplicationCommands.Copy, null));
			menuItems.Add(CommandIconCatalog.CreateMenuItem(ApplicationCommands.Cut, null));
			menuItems.Add(CommandIconCatalog.CreateMenuItem(ApplicationCommands.Delete, null));
			menuItems.Add(new Separator());
			menuItems.Add(CommandIconCatalog.CreateMenuItem(RoutedUICommands.EditGeometry, null));
		}
		else if (mappableAsset is TrackPointMenuItem)
		{
			foreach (var item in mappableAsset.ProvideMenuItems())
			{
				menuItems.Add(item);
			}

			menuItems.Add(new Separator());
			// The track is read when the menu is built, so the command removes the track that the
			// point belonged to at that moment.
			GPSDepthTrack track = (mappableAsset as TrackPointMenuItem).TrackPoint.Track;
			menuItems.Add(new MenuItem
			{
				Header = StringTable.Lookup(303857670),
				Command =
					new RelayCommand(_ => _tcDocumentFactory.UndoManager.Execute(new ProjectTrackRemoval(_tcDocumentFactory.Model, track))),
				Icon = new Image
				{
					Source = new BitmapImage(new Uri(StringTable.Lookup(303857703))),
					Height = 16,
					Width = 16
				}
			});
		}
		else
		{
			// The list is rebuilt from the asset's own entries, with nothing added around them.
			menuItems = new List<object>(mappableAsset.ProvideMenuItems());
		}

		return menuItems;
	}
}
