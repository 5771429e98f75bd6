/*
 * Tracks the vessel's position from relayed device location events and exposes it as a single boat
 * marker visual for a geographic plotter. Each location update records the time since the previous
 * update and stores latitude and longitude. It may also recentre the plotter, then raises the
 * item-changed event so the marker redraws. The marker is built in the constructor, and the visual
 * provider members report exactly one component while it exists.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using LorroZo.Core.Geo.Geometry;
using LorroZo.UserControls;

public sealed class VehiclePositionTracker : ViewModelBase2, IGeographicExtentProvider, INotifyPropertyChanged, IVisualProvider, IVisualComponentEvents
{
    private BoatMarker _mVisual;
    private readonly WeakEventListener<DeviceArgs> _locationListener;
    private GeoPlotterVisualProvider _plotControlProvider;
    private readonly RotateTransform _transform;
    private double _latitude;
    private double _longitude;
    private double _course;
    private bool _keepCentred;
    private bool _showArrow;
    private VisualComponentItemChangedEvent _visualComponentItemChangedEvent;
    private VisualComponentsChangedEvent _visualComponentsChangedEvent;
    /// <summary>
    /// OnVehicleLocationChanged compares this with MaxValue to spot the first update, which leaves
    /// TimeSinceLastUpdate at zero.
    /// </summary>
    private DateTimeOffset _lastReceived = DateTimeOffset.MaxValue;

    public VehiclePositionTracker(GeoPlotterVisualProvider plotProvider, IHandlerStore handlerStore = null, RotateTransform transform = null)
    {
        _plotControlProvider = plotProvider;
        _locationListener = new WeakEventListener<DeviceArgs>(OnVehicleLocationChanged);
        WeakEventRelay.AddListener(_locationListener, handlerStore);
        TimeSinceLastUpdate = new TimeSpan(0);
        _transform = transform;
        // Runs before any subscriber can attach, so the components-changed event is still null and
        // only the marker is built here.
        GenerateVisualComponents();
    }

    public double Latitude
    {
        get => _latitude;
        private set => _latitude = value;
    }

    public double Longitude
    {
        get => _longitude;
        private set => _longitude = value;
    }

    public double Course
    {
        get => _course;
        private set => _course = value;
    }

    public TimeSpan TimeSinceLastUpdate { get; private set; }

    public bool KeepCentred
    {
        get => _keepCentred;
        set => _keepCentred = value;
    }

    public bool ShowArrow
    {
        get => _showArrow;
        set
        {
            _showArrow = value;
            // Raised on every set, even when the value is unchanged, so the plotter redraws the
            // marker.
            VisualComponentItemChangedEvent?.Invoke(this, new AssetListEventArgs(_mVisual));
        }
    }

    private void OnVehicleLocationChanged(object sender, DeviceArgs e)
    {
        if (_lastReceived != DateTimeOffset.MaxValue)
        {
            // Example: updates arriving 2 seconds apart set this to 2 seconds on the second
            // update.
            TimeSinceLastUpdate = DateTimeOffset.Now - _lastReceived;
        }

        _lastReceived = DateTimeOffset.Now;
        Latitude = e.GetLatitude();
        Longitude = e.GetLongitude();
        // Recentres only when the position leaves the middle region, which is the render extent
        // shrunk by a sixth of its height and width on each side. For a view spanning latitudes 0
        // to 6 the band is 1 to 5, so a fix at 5.5 recentres the map and one at 4 does not.
        if (KeepCentred && _plotControlProvider.RenderExtent != null && !new GeographicExtent
            {
                MinLatitude = _plotControlProvider.RenderExtent.MinLatitude + (_plotControlProvider.RenderExtent.Height / 6),
                MaxLatitude = _plotControlProvider.RenderExtent.MaxLatitude - (_plotControlProvider.RenderExtent.Height / 6),
                MinLongitude =
                    _plotControlProvider.RenderExtent.MinLongitude + (_plotControlProvider.RenderExtent.Width / 6),
                MaxLongitude = _plotControlProvider.RenderExtent.MaxLongitude - (_plotControlProvider.RenderExtent.Width / 6)
            }.Contains(Latitude, Longitude))
        {
            _plotControlProvider.center_on_position(Latitude, Longitude);
        }

        // Raised on every update, whether or not the view was recentred.
        VisualComponentItemChangedEvent?.Invoke(this, new AssetListEventArgs(_mVisual));
    }

    public bool ExtentProvider => false;

    #region IVisualProvider

    public void GenerateVisualComponents()
    {
        _mVisual = new BoatMarker(this, _transform);
        VisualComponentsChangedEvent?.Invoke(this, new AssetsChangedEventArgs(_mVisual, null));
    }

    /// <summary>
    /// At most one marker, so GetVisualComponent accepts only index 0.
    /// </summary>
    public int VisualComponentCount => _mVisual != null ? 1 : 0;

    public IVisualComponent GetVisualComponent(int index)
    {
        if (index == 0)
        {
            return _mVisual;
        }

        throw new Exception("Invalid surface index");
    }

    #endregion

    public VisualComponentItemChangedEvent VisualComponentItemChangedEvent { get => _visualComponentItemChangedEvent; set => _visualComponentItemChangedEvent = value;}
    public VisualComponentsChangedEvent VisualComponentsChangedEvent { get => _visualComponentsChangedEvent; set => _visualComponentsChangedEvent = value; }

    #region IGeographicExtentProvider

    /// <summary>
    /// Get-only with no initializer, so it returns null.
    /// </summary>
    public GeographicExtent Extent { get; }

    #endregion
}
