/*
 * Fills the base layer map with one hardness filter view model per hardness layer, each set to
 * show brightness.
 */
using LorroZo.Models;

public sealed class BottomHardnessLayers : BottomTypeLayerBase
{
	public BottomHardnessLayers(BottomHardnessSource mosaic) : base(mosaic)
	{

		foreach (var item in mosaic.HardnessLayers)
		{
			LayerViewModels[item.Key] = new HardnessFilterViewModel(item.Value);
            LayerViewModels[item.Key].ShowBrightness = true;
		}
	}
}
