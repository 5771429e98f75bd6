/*
 * Exposes a point map component's latitude and longitude as bindable, editable properties, and
 * builds the drag caption from the selection count. Setters write straight into the component's
 * point, then raise change notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using static LorroZo.Models.ProjectLayers.MapLayer;
using LorroZo.Core;

public class MapComponentBase : ComponentViewModel
{
	public MapComponentBase(PointMapLayerComponent component, LayerContext mapLayerViewModel, eVectorColourScheme colourScheme) : base(component, mapLayerViewModel, colourScheme, 1f) { }

	public Point Point => PointMapLayerComponent?.GetPoint();

	public PointMapLayerComponent PointMapLayerComponent => Component as PointMapLayerComponent;

	public override void UpdateDragText(System.Collections.Generic.IEnumerable<ComponentViewModel> selectedComponents)
	{
		var ct = selectedComponents.Count();
		// With three selected, the format gets 3 and the plural Points text; with one, the second
		// slot is empty.
		DragText = string.Format(SR.MapLayer_UpdateDragText, ct, ct > 1 ? SR.Points : string.Empty);

		OnPropertyChanged(nameof(DragText));
	}

	public double Latitude
	{
		get => Point.Latitude;
		set
			{
				Point.Latitude = value;
				OnPropertyChanged(nameof(Latitude));
				// Also signals the sorting-string name, so views bound to it refresh after a
				// latitude edit.
				OnPropertyChanged("LatitudeStringSorting");
			}
	}

	public string LatitudeString => CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, Latitude);

	public double Longitude
	{
		get => Point.Longitude;
		set
			{
				Point.Longitude = value;
				OnPropertyChanged(nameof(Longitude));
				// Also signals the sorting-string name, so views bound to it refresh after a
				// longitude edit.
				OnPropertyChanged("LongitudeStringSorting");
			}
	}

	public string LongitudeString => CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, Longitude);

}
