/*
 * Map item for a device position. It listens through a weak event relay and copies latitude and
 * longitude from each device event. It then raises VisualAssetChanged so listeners can redraw it.
 * It can be hovered but not dragged or selected.
 */
#region Using Directives


#endregion

public sealed class MapAssetPosition : SelectableItem
{
	private readonly WeakEventListener<DeviceArgs> _deviceListener;

	public MapAssetPosition()
	{
		_deviceListener = new WeakEventListener<DeviceArgs>(OnDeviceChanged);
		WeakEventRelay.AddListener(_deviceListener, null);
		CanDrag = false;
		CanSelect = false;
		CanMouseOver = true;
		CanMultiSelect = false;
	}

	public double Latitude { get; private set; }

	public double Longitude { get; private set; }

	public double Course { get; private set; }

	private void OnDeviceChanged(object sender, DeviceArgs args)
	{
		Latitude = args.GetLatitude();
		Longitude = args.GetLongitude();
		VisualAssetChanged?.Invoke(this);
	}
}
