/*
 * Copies a batch of map layers into a project. It first loads components in parallel for layers
 * that need them, then clones each layer and marks the clone as not generated. For image layers
 * that clip to another layer, the referenced layer is taken from the batch or else read from the
 * workspace database. Each layer is then added through the project's view model if one exists, or
 * straight into the project's layer manager and database. An old-to-new id map then repoints the
 * clip references, their attributes are saved again, and image layer view models relink their
 * clipping layer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using LorroZo.ViewModels;
using LorroZo.ViewModels.ProjectLayers;

public static class MapLayerImporter
{
	public static void ImportLayers(IEnumerable<MapLayer> layers, Project project)
	{
		// Components are loaded before cloning, so the clones are made from layers that have
		// already been loaded.
		Parallel.ForEach(layers, delegate (MapLayer a)
		{
			if (a.RequiresComponentLoad)
			{
				a.LoadComponents();
			}
		});
		List<MapLayer> list = new List<MapLayer>();
		List<ImageMapLayer> clippedLayers = new List<ImageMapLayer>();
		foreach (MapLayer item in from obj in layers.Select((MapLayer x) => x.Clone()).OfType<MapLayer>()
			select obj)
		{
			item.IsGenerated = false;
			list.Add(item);
			if (item is ImageMapLayer)
			{
				ImageMapLayer imageLayer = item as ImageMapLayer;
				if (imageLayer.ClipToLayer)
				{
					clippedLayers.Add(imageLayer);
				}
			}
		}
		if (CollectionHelper.HasItems(list))
		{
			// Keys are each referenced layer's id before adding, and values are its id after
			// adding; -1 marks a referenced layer that has not been added yet.
			Dictionary<long, long> dictionary = new Dictionary<long, long>();
			foreach (ImageMapLayer clipLayer in clippedLayers)
			{
				MapLayer mapLayer = list.FirstOrDefault((MapLayer a) => a.Id == clipLayer.GetReferenceId());
				if (mapLayer == null)
				{
					// A referenced layer that is not in the batch is read by id; unless exactly
					// one layer comes back, that clip reference stays as it was.
					List<MapLayer> list2 = MapLayerRepository.ReadLayers(WorkspaceManager.Instance.DB, new List<long>
					{
						clipLayer.GetReferenceId()
					}, null);
					if (list2.Count == 1)
					{
						mapLayer = list2[0];
						mapLayer.LoadComponents();
						list.Add(mapLayer);
					}
				}
				if (mapLayer != null)
				{
					dictionary[mapLayer.Id] = -1L;
				}
			}
			ProjectViewModel projectViewModel = Views.MainViewModel.FindViewModel(project, false) as ProjectViewModel;
			List<MapLayerViewModelBase> list3 = new List<MapLayerViewModelBase>();
			foreach (MapLayer item2 in list)
			{
				// The id is captured before adding because the map is keyed on the pre-add id,
				// while Id is read again after adding.
				long id = item2.Id;
				if (projectViewModel != null)
				{
					list3.Add(projectViewModel.ProjectMapLayerManagerViewModel.AddLayer(item2));
				}
				else
				{
					// Without a project view model, the layer goes on top with a z-order one past
					// the current count, is stored with its components, and is then added to the
					// in-memory list.
					item2.ZOrder = project.MapLayerManager.GetLayers().Count + 1;
					MapLayerRepository.AddLayerWithComponents(WorkspaceManager.Instance.DB, item2, project.Id, item2.MapLayerComponents);
					project.MapLayerManager.GetLayers().Add(item2);
				}
				if (dictionary.ContainsKey(id))
				{
					dictionary[id] = item2.Id;
				}
			}
			foreach (ImageMapLayer item3 in clippedLayers)
			{
				if (dictionary.ContainsKey(item3.GetReferenceId()))
				{
					item3.SetReferenceId(dictionary[item3.GetReferenceId()]);
					SqliteSeriesStore.ReplaceSeries(WorkspaceManager.Instance.DB, item3.AttributesId, item3.SerializationAttributeStrings(), item3.SerializationAttributes());
				}
			}
			// Only the view model path fills list3, so on the direct database path no clipping
			// layers are relinked here.
			foreach (MapLayerViewModelBase item4 in from a in list3
				where a is ImageMapLayerViewModel
				select a)
			{
				(item4 as ImageMapLayerViewModel).LocateClippingLayerViewModel();
			}
		}
	}
}
