/*
 * Picks the tree node view model for a record's runtime type, testing types in a fixed order so
 * the first match wins. Any other record gets a plain TreeNodeViewModel with both flags true.
 */
using LorroZo.Models;
using LorroZo.Models.Mosaic;
using Views;

public sealed class TreeNodeViewModelFactory
{
	public static TreeNodeViewModel CreateViewModel(NamedRecord item, FolderBrowserModel model)
	{
		if (item is GPSDepthTrack)
		{
			return new DepthTrackTreeItem(item as GPSDepthTrack, model);
		}
		if (item is Project)
		{
			return new ProjectTreeItem(item as Project, model);
		}
		if (item is WaypointCollection)
		{
			return new WaypointCollectionWrapper(item as WaypointCollection, model);
		}
		if (item is BackgroundImage)
		{
			return new BackgroundImageTreeItem(item as BackgroundImage, model);
		}
		if (item is WorkspaceFolder)
		{
			return new WorkspaceFolderNode(item as WorkspaceFolder, model);
		}
		if (item is SidescanMosaic)
		{
			return new SidescanMosaicWrapper(item as SidescanMosaic, model);
		}
		return new TreeNodeViewModel(item, model, true, true);
	}
}
