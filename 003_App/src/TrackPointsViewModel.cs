/*
 * Presents the points of one track for the map and the point grid, colouring each point by depth
 * or by bottom hardness and greying those outside the chosen depth window or map region. The
 * constructor wires listeners to the track, global settings, the map provider, its selection
 * manager and the palette, and mostly turns their events into property-change notifications. A
 * region drawn on the map sets ActiveRange and fills _selectedTrackPoints, which the crop, delete
 * and new-track commands then consume. Edits run as requests through the UndoRedoManager, between
 * calls that suspend track updates and hide hardness layers. The display depth bounds are nullable
 * overrides that fall back to the track's own minimum and maximum depth.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Views;
using LorroZo;
using LorroZo.Core;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using LorroZo.UserControls;
using LorroZo.ViewModels;
using LorroZo.WeakEventListeners;
using AssetSelectionChangedEventManager = LorroZo.WeakEventListeners.AssetSelectionChangedEventManager;
using GeographicExtent = LorroZo.Core.Geo.Geometry.GeographicExtent;
using LorroZo.Models.Serialization;

/// <summary>
///     View model for the track points of a track: colouring, selection and editing.
/// </summary>
public sealed class TrackPointsViewModel : ViewModelBase2, ITrackChangeSource
{
    #region Fields

    /// <summary>
    ///     Brush for track points outside the displayed range.
    /// </summary>
    private static readonly Brush OutOfRangeBrush;

    /// <summary>
    ///     The track whose points are shown.
    /// </summary>
    public readonly ITrackSeries Track;

    /// <summary>
    /// Runs every track edit, so crop, filter and delete requests can be undone.
    /// </summary>
    private readonly UndoRedoManager _undo_redo_manager;
    /// <summary>
    /// Supplies the map's selection events, mouse mode, selection box and render extent used
    /// throughout.
    /// </summary>
    private readonly GeoPlotterVisualProvider _map_viz_provider;
    private readonly WeakEventListener<EventArgs> _weakTrackChangedListener;
    private readonly WeakEventListener<EventArgs> _weakSettingsChangedListener;
    private readonly WeakEventListener<PropertyChangedEventArgs> _weakTrackPropertyChangedListener;
    private readonly WeakEventListener<ItemSelectionArgs> _weakAssetSelectionChangedListener;
    private readonly WeakEventListener<PropertyChangedEventArgs> _weakPropertyChangedListener;
    private readonly WeakEventListener<HardnessUpdatedArgs> _weakHardnessUpdatedListener;
    private readonly WeakEventListener<PropertyChangedEventArgs> _weakPalettePropertyChangedListener;
    /// <summary>
    /// May be null; each use goes through a null-conditional call.
    /// </summary>
    private readonly HardnessLayerManager _hardness_layer_manager;
    private readonly PaletteSelector _paletteSelector;
    /// <summary>
    /// Backing field for hardness_manager_view_model; its setter moves the hardness listeners
    /// whenever it changes.
    /// </summary>
    private BottomTypeLayerBase _hardness_manager_vm;
    private DepthSample _selectedTrackPoint;
    /// <summary>
    /// Null means no region is active, which makes every point pass the extent test.
    /// </summary>
    private GeographicExtent _active_range;
    /// <summary>
    /// Null means the user has not narrowed this bound, so the getter falls back to the track's
    /// MinDepth.
    /// </summary>
    private double? _min_display_depth;
    private double? _max_display_depth;
    private RelayCommand _apply_command_filter;
    private RelayCommand _crop_command;
    private RelayCommand _delete_command;
    private RelayCommand _new_track_from_selection_command;
    /// <summary>
    /// Points that fell inside the last completed region selection; rebuilt as a new list each time
    /// GetTrackpointsInExtent runs.
    /// </summary>
    private List<DepthSample> _selectedTrackPoints;

    #endregion

    #region Constructors

    static TrackPointsViewModel()
    {
        // Points outside the depth window or region are drawn with this translucent grey instead
        // of a palette colour.
        OutOfRangeBrush = new SolidColorBrush
        {
            Color = Colors.Gray,
            Opacity = 0.3
        };
        // Freezing makes the shared static brush read-only, so every instance can hand out the
        // same object.
        OutOfRangeBrush.Freeze();
    }

    public TrackPointsViewModel(ITrackSeries track, UndoRedoManager undo_redo_manager,
        GeoPlotterVisualProvider map_viz_provider, ColorPalette palette, AssetCollectionSet visual_layer,
        ViewModelBase3 dx_asset_view_model, HardnessLayerManager hardness_layer_manager = null)
    {
        ViewModelForDXAssetCollection = dx_asset_view_model;
        _hardness_layer_manager = hardness_layer_manager;
        Track = track;
        VisualLayer = visual_layer;
        _undo_redo_manager = undo_redo_manager;
        _map_viz_provider = map_viz_provider;

        // The point grid is created only when DirectX is not available, so trackpoint_grid stays
        // null otherwise and its uses are null-conditional.
        if (!DirectXSupport.HasDirectX)
        {
            trackpoint_grid = new TrackpointGrid(track);
        }

        _weakHardnessUpdatedListener = new WeakEventListener<HardnessUpdatedArgs>(HardnessUpdated);
        _weakPropertyChangedListener =
            new WeakEventListener<PropertyChangedEventArgs>(HardnessManagerPropertyChanged);

        // On any track change, the order is: notify, clear the map selection, reload the grid from
        // the changed track, then pass the event on to this object's own TrackChanged subscribers.
        _weakTrackChangedListener = new WeakEventListener<EventArgs>((sender, args) =>
        {
            OnPropertyChanged(StringTable.Lookup(303852814));
            SelectTrackPoint(null);
            trackpoint_grid?.Reload(Track);
            TrackChanged?.Invoke(this, EventArgs.Empty);
        });
        TrackChangedEventListenerManager.AddListener(Track, _weakTrackChangedListener);

        _weakTrackPropertyChangedListener =
            new WeakEventListener<PropertyChangedEventArgs>(TrackPropertyChanged);
        // An empty property name asks for notifications of every property of the track;
        // TrackPropertyChanged then picks out the ones it cares about.
        PropertyChangedEventManager.AddListener((INotifyPropertyChanged) Track, _weakTrackPropertyChangedListener,
            String.Empty);

        _weakSettingsChangedListener = new WeakEventListener<EventArgs>(SettingsChanged);
        GlobalEventHub.Register2(_weakSettingsChangedListener);

        visual_asset_collection_trackpoints = new TrackVisualCollection(this) {ExtentProvider = true};

        // When a region drag finishes, a selected single point is cleared first. Only in
        // region-select mode with this layer visible does the extent become ActiveRange, and a
        // missing or zero-width or zero-height box clears it. The points inside are then
        // collected.
        _map_viz_provider.GeoPlotterVisualSelectionComplete += (sender, args) =>
        {
            if (SelectedTrackPoint != null)
            {
                SelectTrackPoint(null);
            }
            if (_map_viz_provider.VisualPlotterMouseMode == eVisualPlotterMouseMode.RegionSelect && Visible)
            {
                if (args.extent == null || args.extent.Width == 0 || args.extent.Height == 0)
                {
                    ActiveRange = null;
                }
                else
                {
                    ActiveRange = args.extent;
                }
                GetTrackpointsInExtent();
            }
        };
        // Unlike the listener-manager registrations above, these three handlers are attached
        // directly to the provider's events.
        _map_viz_provider.GeoPlotterVisualSelectionChanged += _map_viz_provider_GeoPlotterVisualSelectionChanged;
        _map_viz_provider.PropertyChanged += _map_viz_provider_PropertyChanged;

        _weakAssetSelectionChangedListener =
            new WeakEventListener<ItemSelectionArgs>(_track_point_descend_transaction_finished);
        AssetSelectionChangedEventManager.AddListener(_map_viz_provider.SelectionManager,
            _weakAssetSelectionChangedListener);

        // The selector's palette drives TrackPointPalette; a change of SelectedPalette is
        // re-announced to bindings by the listener below.
        _paletteSelector = new PaletteSelector(MapLayer.eVectorColourScheme.Both, palette, false);
        _weakPalettePropertyChangedListener = new WeakEventListener<PropertyChangedEventArgs>(
            (sender, args) => { OnPropertyChanged(StringTable.Lookup(303899107)); });
        PropertyChangedEventManager.AddListener((INotifyPropertyChanged) PaletteSelector,
            _weakPalettePropertyChangedListener, "SelectedPalette");
    }

    #endregion

    #region Public Events

    /// <inheritdoc />
    public event TrackChangedHandler TrackChanged;

    #endregion

    #region Public Properties

    /// <summary>
    ///     Track Point Grid View Model
    /// </summary>
    public TrackpointGrid trackpoint_grid { get; private set; }

    /// <summary>
    /// Get the visual asset collection of track points, for visualisation.
    /// </summary>
    public TrackVisualCollection visual_asset_collection_trackpoints { get; private set; }

    public AssetCollectionSet VisualLayer { get; private set; }

    /// <summary>
    /// The map surface's provider, which keeps the drawing of each asset.
    /// </summary>
    public GeoPlotterVisualProvider VisualProvider => _map_viz_provider;

    public ViewModelBase3 ViewModelForDXAssetCollection { get; }

    /// <summary>
    ///     The track points of the track.
    /// </summary>
    public IEnumerable<DepthSample> track_points
    {
        // The track itself is the point sequence, so this enumerates it live rather than from a
        // copy.
        get { return Track; }
    }

    /// <summary>
    ///     The currently selected track point.
    /// </summary>
    public DepthSample SelectedTrackPoint
    {
        get { return _selectedTrackPoint; }
        set
        {
            _selectedTrackPoint = value;
            OnPropertyChanged(StringTable.Lookup(303895750));
        }
    }

    public GeographicExtent Extent
    {
        // Null when there is no track, as the null-conditional shows.
        get { return Track?.Extent; }
    }

    public PaletteSelector PaletteSelector
    {
        get { return _paletteSelector; }
    }

    public ColorPalette TrackPointPalette
    {
        get { return PaletteSelector?.SelectedPalette; }
        // Unlike the getter, the setter has no null check on PaletteSelector.
        set { PaletteSelector.SelectedPalette = value; }
    }

    public bool ShowBottomType
    {
        // False whenever no hardness view model has been attached, whatever was requested.
        get { return hardness_manager_view_model != null && hardness_manager_view_model.Selected; }
        set
        {
            // Without a hardness view model the value is dropped and no notification is raised.
            if (hardness_manager_view_model != null)
            {
                hardness_manager_view_model.Selected = value;
                OnPropertyChanged("ShowBottomType");
            }
        }
    }

    /// <summary>
    /// Provides the hardness manager view model and the hardness manager.
    /// </summary>
    public BottomTypeLayerBase hardness_manager_view_model
    {
        get { return _hardness_manager_vm; }

        set
        {
            // The old hardness view model's listeners are removed before the field is replaced, so
            // events from a detached view model no longer reach this instance.
            if (_hardness_manager_vm != null)
            {
                HardnessUpdatedEventManager.RemoveListener(_hardness_manager_vm.hardness_manager,
                    _weakHardnessUpdatedListener);
                PropertyChangedEventManager.RemoveListener(_hardness_manager_vm, _weakPropertyChangedListener,
                    String.Empty);
                _hardness_manager_vm.PropertyChanged -= HardnessManagerPropertyChanged;
            }

            _hardness_manager_vm = value;

            // Only the hardness-updated and property-changed listeners are attached; a null value
            // leaves nothing registered.
            if (_hardness_manager_vm != null)
            {
                HardnessUpdatedEventManager.AddListener(_hardness_manager_vm.hardness_manager,
                    _weakHardnessUpdatedListener);
                PropertyChangedEventManager.AddListener(_hardness_manager_vm, _weakPropertyChangedListener,
                    String.Empty);
            }
        }
    }

    /// <summary>
    ///     Boolean representing whether the track is a GPSDepthTrack.
    /// </summary>
    public bool IsTrack
    {
        get { return Track is GPSDepthTrack; }
    }

    public bool IsCompositeTrack
    {
        get { return Track is GpsTrackCollection; }
    }

    /// <summary>
    ///     Get depth suffix as per user settings.
    /// </summary>
    public string DepthSuffix
    {
        get { return DepthUnitConverter.GetDepthSuffix(null); }
    }

    /// <summary>
    ///     Return the total number of trackpoints in this track.
    /// </summary>
    public int NumTrackPoints
    {
        // Count() walks the whole track on each read.
        get { return track_points.Count(); }
    }

    /// <summary>
    ///     The minimum depth of the track.
    /// </summary>
    public double MinDepth
    {
        get
        {
            // Double.MaxValue is treated as "no minimum set", and is shown as 0 instead.
            if (Track.MinDepth != Double.MaxValue)
            {
                return Track.MinDepth;
            }
            return 0;
        }
    }

    /// <summary>
    ///     The maximum depth of the track.
    /// </summary>
    public double MaxDepth
    {
        get
        {
            // Double.MinValue is treated as "no maximum set", and is shown as 0 instead.
            if (Track.MaxDepth != Double.MinValue)
            {
                return Track.MaxDepth;
            }
            return 0;
        }
    }

    /// <summary>
    /// Region selections are only taken while this is true.
    /// </summary>
    public bool Visible { get; set; } = true;

    /// <summary>
    ///     The extent within which all trackpoints must lie.
    /// </summary>
    public GeographicExtent ActiveRange
    {
        get { return _active_range; }
        set
        {
            _active_range = value;
            OnPropertyChanged(StringTable.Lookup(303906376));
        }
    }

    public string MinDepthString
    {
        get { return DepthUnitConverter.FormatDepth(MinDepth, null, true); }
    }

    public string MaxDepthString
    {
        get { return DepthUnitConverter.FormatDepth(MaxDepth, null, true); }
    }

    /// <summary>
    ///     Get the string representation of the minimum actively displayed depth.
    /// </summary>
    public string MinDisplayDepthString
    {
        get { return DepthUnitConverter.FormatDepth(MinDisplayDepth, null, true); }
    }

    public string MaxDisplayDepthString
    {
        get { return DepthUnitConverter.FormatDepth(MaxDisplayDepth, null, true); }
    }

    /// <summary>
    ///     The minimum depth as chosen by the user.
    /// </summary>
    public double MinDisplayDepth
    {
        get
        {
            // An override wins; otherwise the window starts at the track's own minimum.
            if (_min_display_depth.HasValue)
            {
                return _min_display_depth.Value;
            }
            return MinDepth;
        }
        // Setting exactly MinDepth drops the override so the bound follows later track changes.
        // Any other value is kept only strictly between MinDepth and MaxDisplayDepth. For example,
        // with MinDepth 2 and MaxDisplayDepth 20, 5 is stored, while 1 or 25 is ignored.
        // Notifications are raised even when a value is ignored, so bound controls read back the
        // unchanged value.
        set
        {
            if (value == MinDepth)
            {
                _min_display_depth = null;
            }
            if (value < MaxDisplayDepth && value > MinDepth)
            {
                _min_display_depth = value;
            }
            OnPropertyChanged("MinDisplayDepth");
            OnPropertyChanged("MinDisplayDepthString");
        }
    }

    /// <summary>
    ///     The maximum depth as chosen by the user.
    /// </summary>
    public double MaxDisplayDepth
    {
        get
        {
            if (_max_display_depth.HasValue)
            {
                return _max_display_depth.Value;
            }
            return MaxDepth;
        }
        // Mirror of the minimum setter: MaxDepth clears the override, and only values strictly
        // between MinDisplayDepth and MaxDepth are stored. With MinDisplayDepth 5 and MaxDepth 20,
        // 12 is kept and 25 is ignored. Notifications are still raised after an ignored value.
        set
        {
            if (value == MaxDepth)
            {
                _max_display_depth = null;
            }
            else if (value > MinDisplayDepth && value < MaxDepth)
            {
                _max_display_depth = value;
            }
            OnPropertyChanged("MaxDisplayDepth");
            OnPropertyChanged("MaxDisplayDepthString");
        }
    }

    /// <summary>
    ///     String format of North east corner.
    /// </summary>
    public string NEString
    {
        get { return MaxLatitudeString + " " + MaxLongitudeString; }
    }

    /// <summary>
    ///     String format of South West corner.
    /// </summary>
    public string SWString
    {
        get { return MinLatitudeString + " " + MinLongitudeString; }
    }

    public string MinLatitudeString
    {
        get { return CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, Track.MinLatitude); }
    }

    public string MinLongitudeString
    {
        get { return CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, Track.MinLongitude); }
    }

    public string MaxLatitudeString
    {
        get { return CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, Track.MaxLatitude); }
    }

    public string MaxLongitudeString
    {
        get { return CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, Track.MaxLongitude); }
    }

    public RelayCommand ApplyDepthFilterCommand
    {
        get
        {
            // Created on first read and cached, so every binding shares one command object; it is
            // enabled only while the display window is narrower than the track's depth range.
            return _apply_command_filter ??
                   (_apply_command_filter = new RelayCommand(
                       delegate
                       {
                           ApplyDepthFilter();
                       },
                       delegate { return HasDepthFilter(); }));
        }
    }

    public RelayCommand CropTrackCommand
    {
        get
        {
            // Cached like the other commands and enabled only while a region is active.
            return _crop_command ??
                   (_crop_command = new RelayCommand(
                       delegate
                       {
                           CropTrack();
                       },
                       delegate { return CanCropTrack(); }));
        }
    }

    /// <summary>
    /// Get the command for deleting the selection of track points.
    /// </summary>
    public RelayCommand DeleteSelectedTrackpointsCommand
    {
        get
        {
            return _delete_command ?? (_delete_command = new RelayCommand(delegate
            {
                DeleteSelectedTrackpoints();
            },
                delegate { return CanDeleteSelectedTrackpoints(); }));
        }
    }

    /// <summary>
    /// Command to create a new track from the selection of track points.
    /// </summary>
    public RelayCommand NewTrackFromSelectionCommand
    {
        get
        {
            // Enabled only when points are selected and the track is a single GPSDepthTrack,
            // matching the checks repeated inside CreateTrackFromSelection.
            return _new_track_from_selection_command ?? (_new_track_from_selection_command = new RelayCommand(
                       delegate
                       {
                           CreateTrackFromSelection();
                       },
                       delegate { return TrackpointsSelected && IsTrack; }));
        }
    }

    public bool TrackpointsSelected
    {
        // A null list means no region has completed yet, and an empty one means the last region
        // held no points.
        get { return _selectedTrackPoints != null && _selectedTrackPoints.Count > 0; }
    }

    #endregion

    #region Methods

    private void _map_viz_provider_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Any change of the map's desired extent drops the active region, so a pan or zoom ends
        // region filtering.
        if (e.PropertyName == "DesiredExtent" && ActiveRange != null)
        {
            ActiveRange = null;
        }
    }

    /// <summary>
    /// Unit or format settings can change every formatted depth and coordinate string, so all of
    /// them are re-announced, whatever the setting was.
    /// </summary>
    private void SettingsChanged(object sender, EventArgs e)
    {
        OnPropertyChanged(StringTable.Lookup(303864571));
        OnPropertyChanged(StringTable.Lookup(303864491));
        OnPropertyChanged(StringTable.Lookup(303864451));
        OnPropertyChanged(StringTable.Lookup(303864496));
        OnPropertyChanged("MaxDisplayDepthString");
        OnPropertyChanged("MinDisplayDepthString");
        OnPropertyChanged(StringTable.Lookup(303841613));
        OnPropertyChanged(StringTable.Lookup(303841464));
        OnPropertyChanged(StringTable.Lookup(303868347));
    }

    private void TrackPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == StringTable.Lookup(303955362))
        {
            OnPropertyChanged(StringTable.Lookup(303864571));
            OnPropertyChanged(StringTable.Lookup(303864491));
            OnPropertyChanged(StringTable.Lookup(303864451));
            OnPropertyChanged(StringTable.Lookup(303864496));
            return;
        }
        if (e.PropertyName == StringTable.Lookup(303927267) || e.PropertyName == StringTable.Lookup(303927171) ||
            e.PropertyName == StringTable.Lookup(303927280))
        {
            // When the track's depth range changes, each bound that has no override, or whose
            // override now lies outside the new range, is reset to the track's limit. Assigning
            // the track's limit clears the override through the setters' equality check.
            if (!_max_display_depth.HasValue || MaxDisplayDepth > MaxDepth)
            {
                MaxDisplayDepth = MaxDepth;
            }
            if (!_min_display_depth.HasValue || MinDisplayDepth < MinDepth)
            {
                MinDisplayDepth = MinDepth;
            }
            // The formatted strings are re-announced even when neither bound was reset.
            OnPropertyChanged(StringTable.Lookup(303927280));
            OnPropertyChanged(StringTable.Lookup(303927171));
            OnPropertyChanged("MinDisplayDepth");
            OnPropertyChanged("MaxDisplayDepth");
            OnPropertyChanged(StringTable.Lookup(303841464));
            OnPropertyChanged(StringTable.Lookup(303841613));
            OnPropertyChanged("MaxDisplayDepthString");
            OnPropertyChanged("MinDisplayDepthString");
        }
    }

    /// <summary>
    ///     Select the given track point on the map, or clear the selection when null.
    /// </summary>
    /// <param name="wpt"></param>
    public void SelectTrackPoint(DepthSample wpt)
    {
        if (wpt == null)
        {
            // A null point only clears the selection on the map; SelectedTrackPoint is not changed
            // here but by _track_point_descend_transaction_finished.
            _map_viz_provider.SelectionManager.SelectAsset(null, false, true);
            return;
        }
        // SelectedTrackPoint must be set before the visual is selected, as the collection's
        // selected-point visual is the one that gets selected.
        SelectedTrackPoint = wpt;
        _map_viz_provider.SelectionManager.SelectAsset(
            visual_asset_collection_trackpoints.selected_track_point_visual, false, true);
    }

    private void HardnessUpdated(object sender, HardnessUpdatedArgs e)
    {
        if ((!String.IsNullOrEmpty(e.GetData()) && e.GetData() == StringTable.Lookup(303942180)) ||
            e.GetData() == StringTable.Lookup(303942199))
        {
            // Only for the matching update kinds are the min and max values of each underlying
            // track recomputed.
            foreach (GPSDepthTrack track in Track.Tracks)
            {
                track.UpdateTrackMinMaxValues();
            }
        }
        // Bindings are refreshed only while bottom type is being shown, because otherwise the
        // colours do not depend on hardness.
        if (ShowBottomType)
        {
            OnPropertyChanged("ShowBottomType");
        }
    }

    private void HardnessManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // A change of Selected is forwarded whether bottom type is being shown or hidden.
        if (e.PropertyName == "Selected" || e.PropertyName == "SelectedPalette" ||
            e.PropertyName == ("SelectedLayer"))
            OnPropertyChanged("ShowBottomType");
    }

    /// <summary>
    /// Return the track point colour
    /// </summary>
    /// <param name="wpt"></param>
    /// <returns></returns>
    public Brush BrushForTrackPoint(DepthSample wpt)
    {
        // Not-displayed points fall straight through to the grey brush.
        if (IsDisplayed(wpt))
        {
            if (ShowBottomType && hardness_manager_view_model != null)
            {
                // The hardness is read from the layer of the active bottom type, but the colour
                // range comes from SelectedLayer's min and max hardness.
                var value =
                    hardness_manager_view_model.hardness_manager
                        .HardnessLayers[hardness_manager_view_model.ActiveBottomType]
                        .GetHardness(wpt);
                // A hardness of -1 is not coloured, so such a point also falls through to the grey
                // brush.
                if (value != -1)
                {
                    return
                        hardness_manager_view_model.SelectedPalette.BrushForDepth(value,
                            hardness_manager_view_model.SelectedLayer.max_hardness,
                            hardness_manager_view_model.SelectedLayer.min_hardness);
                }
            }
            else
            {
                // Depth colours are scaled to the current display window, not the full track
                // range, so narrowing the window spreads the palette over fewer metres.
                return TrackPointPalette.BrushForDepth(wpt.GetAdjustedDepth(), MaxDisplayDepth, MinDisplayDepth);
            }
        }
        return OutOfRangeBrush;
    }

    /// <summary>
    /// Return the track point colour
    /// </summary>
    /// <param name="wpt"></param>
    /// <returns></returns>
    public Color ColourForTrackPoint(DepthSample wpt)
    {
        // Same decision path as BrushForTrackPoint, but it returns a plain colour, with LightGray
        // as the fallback.
        if (IsDisplayed(wpt))
        {
            if (ShowBottomType && hardness_manager_view_model != null)
            {
                var value =
                    hardness_manager_view_model.hardness_manager
                        .HardnessLayers[hardness_manager_view_model.ActiveBottomType]
                        .GetHardness(wpt);
                if (value != -1)
                {
                    return
                        hardness_manager_view_model.SelectedPalette.VectorColourForDepth(value,
                            hardness_manager_view_model.SelectedLayer.max_hardness,
                            hardness_manager_view_model.SelectedLayer.min_hardness).Colour;
                }
            }
            else
            {
                return TrackPointPalette.VectorColourForDepth(wpt.GetAdjustedDepth(), MaxDisplayDepth, MinDisplayDepth).Colour;
            }
        }
        return Colors.LightGray;
    }

    /// <summary>
    /// Return whether or not the given track point is within the displayed depth range.
    /// </summary>
    /// <param name="wpt"></param>
    /// <returns></returns>
    private bool trackpoint_in_range(DepthSample wpt)
    {
        // While bottom type is shown, the depth window does not hide points, so only the region
        // test applies.
        if (ShowBottomType)
            return true;
        // Both bounds are inclusive: with a window of 5 to 20, a point at exactly 20 stays in
        // range and 20.1 does not.
        if (wpt.GetAdjustedDepth() > MaxDisplayDepth ||
            wpt.GetAdjustedDepth() < MinDisplayDepth)
        {
            return false;
        }
        return true;
    }

    public bool IsWithinExtent(DepthSample wpt, GeographicExtent extent)
    {
        // A missing extent filters nothing.
        if (extent == null)
        {
            return true;
        }
        // All four edges are inclusive, since only points strictly beyond a bound are rejected.
        if (wpt.Latitude > extent.MaxLatitude ||
            wpt.Latitude < extent.MinLatitude || wpt.Longitude > extent.MaxLongitude ||
            wpt.Longitude < extent.MinLongitude)
        {
            return false;
        }
        return true;
    }

    public bool IsDisplayed(DepthSample wpt)
    {
        return trackpoint_in_range(wpt) && IsWithinExtent(wpt, ActiveRange);
    }

    /// <summary>
    /// Assert whether or not the depth display range is within the designated limits.
    /// </summary>
    /// <returns></returns>
    public bool HasDepthFilter()
    {
        // True as soon as either bound has been narrowed; with MinDepth 2, MaxDepth 20 and a
        // window of 5 to 20, the minimum alone makes it true.
        return MinDisplayDepth > MinDepth || MaxDisplayDepth < MaxDepth;
    }

    /// <summary>
    /// Apply the depth filter to the track.
    /// </summary>
    public void ApplyDepthFilter()
    {
        // The filter request runs while track updates are suspended. The current region is passed
        // along with the depth window, and the map selection is cleared once updates resume.
        set_desire_state_suspend_track_updates(true);
        _undo_redo_manager.Execute(new DepthFilterRequest(Track, MinDisplayDepth,
            MaxDisplayDepth, ActiveRange));
        set_desire_state_suspend_track_updates(false);
        SelectTrackPoint(null);
    }

    /// <summary>
    /// Put the track and the hardness layer manager into their desired 
    /// state of suspending/not suspending track updates.
    /// </summary>
    /// <param name="desired_state"></param>
    private void set_desire_state_suspend_track_updates(bool desired_state)
    {
        // The inverse of the flag sets hardness layer visibility.
        _hardness_layer_manager?.SetHardnessLayersVisible(!desired_state);
        Track.suspend_updates(desired_state);
    }

    /// <summary>
    /// Return whether the crop command can still be used.
    /// </summary>
    /// <returns></returns>
    public bool CanCropTrack()
    {
        // Cropping needs a region; whether any points lie inside it is not checked.
        return ActiveRange != null;
    }

    /// <summary>
    /// Execute the user command for cropping the track.
    /// </summary>
    public void CropTrack()
    {
        // The crop runs between suspend and resume, and the region is cleared afterwards, which
        // also disables this command until a new region is drawn.
        set_desire_state_suspend_track_updates(true);
        _undo_redo_manager.Execute(new TrackExtentCropper(Track, ActiveRange));
        set_desire_state_suspend_track_updates(false);
        ActiveRange = null;
    }

    /// <summary>
    /// Check to see whether the user can use the delete command.
    /// </summary>
    /// <returns></returns>
    public bool CanDeleteSelectedTrackpoints()
    {
        // Enabled by an active region alone; DeleteSelectedTrackpoints then checks whether the
        // collected list has any points.
        return ActiveRange != null;
    }

    /// <summary>
    /// Execute the user command for deleting the selection of track points.
    /// </summary>
    public void DeleteSelectedTrackpoints()
    {
        set_desire_state_suspend_track_updates(true);
        // With no collected points, no request is sent, but the region and the selection box are
        // still cleared.
        if (_selectedTrackPoints != null &&
            CollectionHelper.HasItems(_selectedTrackPoints))
        {
            _undo_redo_manager.Execute(new DeleteTrackpointsRequest(Track, _selectedTrackPoints));
        }
        set_desire_state_suspend_track_updates(false);
        ActiveRange = null;
        _map_viz_provider.SelectionBox = null;
    }

    /// <summary>
    /// Execute the user command for creating a new track from the selection of track points.
    /// </summary>
    public void CreateTrackFromSelection()
    {
        // Compared with the dialog's nullable result, so only an explicit true confirms; false or
        // null leaves the workspace unchanged.
        bool done = true;

        // Does nothing but clear the region unless points are selected and the track is a single
        // GPSDepthTrack.
        if (TrackpointsSelected && IsTrack)
        {
            ((MainWindow2) Application.Current.MainWindow).BeginBusy();

            var naming_view_model = new LabeledItem();
            naming_view_model.Title = "Attributes";
            naming_view_model.Header = "Enter new track name";
            naming_view_model.Name = StringTable.Lookup(303941637);

            var naming_dialog = new NameInputDialog
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                DataContext = naming_view_model
            };

            var res = naming_dialog.ShowDialog();

            if (res == done)
            {
                var track = Track as GPSDepthTrack;

                // The smallest order among the selected points becomes the new track's zero.
                // int.MaxValue is appended only so Min never faces an empty sequence. For example,
                // orders 1500, 2000 and 3200 give milli_diff 1500.
                int milli_diff =
                    _selectedTrackPoints.Select(pt => pt.GetOrder())
                        .Concat(new[] {int.MaxValue}).Min();
                // The points are copied before their order is changed, so the source track's
                // points keep their order values.
                var wpts = _selectedTrackPoints.Select(wpt => wpt.Copy()).ToList();
                foreach (var wpt in wpts)
                {
                    // Continuing the example, the copies get orders 0, 500 and 1700.
                    wpt.SetOrder(wpt.GetOrder() - milli_diff);
                }
                // The start time is moved forward by the same offset, so each copied point keeps
                // its absolute time: for example, the source start plus 1500 ms plus 0.
                var new_track = new GPSDepthTrack(wpts, track.StartTime.AddMilliseconds(milli_diff),
                    track.TimeZone)
                {
                    Name = naming_view_model.Name
                };

                var depth_data_service = new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB);
                // The track is stored first and then loaded back by its new id, and it is that
                // loaded object that is added to the workspace and opened.
                var new_track_id = depth_data_service.Insert(new_track);
                new_track = depth_data_service.Load(new_track_id) as GPSDepthTrack;

                WorkspaceManager.Instance.AddAsset(new_track);

                // The view switches to the new track's view model.
                MainViewHost.Instance.ActiveViewModel =
                    MainViewModel.FindViewModel(new_track, true);

                // The selection is emptied in place and announced, which disables the selection
                // commands.
                _selectedTrackPoints.Clear();
                OnPropertyChanged("TrackpointsSelected");
            }
            ((MainWindow2) Application.Current.MainWindow).EndBusy();
        }
        // The region and the map's selection box are cleared whether or not a track was created.
        ActiveRange = null;
        _map_viz_provider.SelectionBox = null;
    }

    /// <summary>
    ///     Delete a specific trackpoint from its track.
    /// </summary>
    /// <param name="wpt"></param>
    public void DeleteTrackPoint(DepthSample wpt)
    {
        // Deletes from the point's own track, which is not necessarily Track, as one undoable
        // request holding a single point.
        _undo_redo_manager.Execute(new DeleteTrackpointsRequest(wpt.Track, new List<DepthSample> { wpt }));
        // The map selection is cleared only if the deleted point is the selected one.
        if (wpt == _selectedTrackPoint)
        {
            _map_viz_provider.SelectionManager.SelectAsset(null, false, true);
        }
    }

    /// <summary>
    /// Method to be called when the user engages the deletion of trackpoints.
    /// </summary>
    public void DeleteCurrentTrackPoint()
    {
        // An active region takes precedence, so with a region drawn the region's points are
        // deleted and the single selected point is left alone.
        if (CanDeleteSelectedTrackpoints())
        {
            DeleteSelectedTrackpoints();
            return;
        }
        if (SelectedTrackPoint != null)
        {
            DeleteTrackPoint(SelectedTrackPoint);
        }
    }

    /// <summary>
    /// Collect all those trackpoints within the active range.
    /// </summary>
    private void GetTrackpointsInExtent()
    {
        _selectedTrackPoints = new List<DepthSample>();
        // With no active region nothing matches, so the list ends up empty and TrackpointsSelected
        // becomes false.
        foreach (var w in track_points.Where(w => ActiveRange != null && IsWithinExtent(w, ActiveRange)))
        {
            _selectedTrackPoints.Add(w);
        }
        OnPropertyChanged("TrackpointsSelected");
    }

    /// <summary>
    /// Runs while a region is being dragged: it keeps ActiveRange up to date for display, but only
    /// the completion handler collects points.
    /// </summary>
    private void _map_viz_provider_GeoPlotterVisualSelectionChanged(object sender, ExtentChangedEventArgs e)
    {
        if (_map_viz_provider.VisualPlotterMouseMode == eVisualPlotterMouseMode.RegionSelect && Visible)
        {
            if (e.extent == null || e.extent.Width == 0 || e.extent.Height == 0)
            {
                ActiveRange = null;
                return;
            }
            ActiveRange = e.extent;
        }
    }

    private void _track_point_descend_transaction_finished(object sender, ItemSelectionArgs e)
    {
        // Selecting a track point's menu item on the map makes its point the selected one; any
        // other selection, including none, clears it.
        if (_map_viz_provider.SelectionManager.SelectedAsset != null &&
            _map_viz_provider.SelectionManager.SelectedAsset is TrackPointMenuItem)
        {
            SelectedTrackPoint =
                (_map_viz_provider.SelectionManager.SelectedAsset as TrackPointMenuItem)
                .TrackPoint;
            return;
        }
        SelectedTrackPoint = null;
    }

    public void OpenTrackPointInPane(DepthSample wpt)
    {
        // Looks up the view model of the point's own track; if that is not a
        // GPSDepthTrackViewModel, nothing happens.
        var selected_track_vm =
            MainViewModel.FindViewModel(wpt.Track, true) as GPSDepthTrackViewModel;
        if (selected_track_vm != null)
        {
            MainViewHost.Instance.ActiveViewModel = selected_track_vm;
            // The current map view is carried over to the target view before the point is selected
            // there.
            selected_track_vm.VisualProvider.DesiredExtent = _map_viz_provider.RenderExtent;
            selected_track_vm.track_point_display_vm.SelectTrackPoint(wpt);
        }
    }

    public void ShowTrackPointInSonar(DepthSample wpt)
    {
        var selected_track_vm =
            MainViewModel.FindViewModel(wpt.Track, true) as GPSDepthTrackViewModel;
        if (selected_track_vm != null)
        {
            MainViewHost.Instance.ActiveViewModel = selected_track_vm;
            selected_track_vm.VisualProvider.DesiredExtent = _map_viz_provider.RenderExtent;
            selected_track_vm.SonarPaneExpanded = true;
            selected_track_vm.track_point_display_vm.SelectTrackPoint(wpt);
            // The point's order value is handed over as the required sonar offset, after the sonar
            // pane has been expanded.
            selected_track_vm.RequiredSonarOffset = wpt.GetOrder();
        }
    }

    public void ShowTrackPointSidescan(DepthSample wpt)
    {
        var selected_track_vm =
            MainViewModel.FindViewModel(wpt.Track, true) as GPSDepthTrackViewModel;
        if (selected_track_vm != null)
        {
            MainViewHost.Instance.ActiveViewModel = selected_track_vm;
            selected_track_vm.VisualProvider.DesiredExtent = _map_viz_provider.RenderExtent;
            // Only switches on the sidescan display; unlike the other two methods, it does not
            // select the point.
            selected_track_vm.ShowSidescan = true;
        }
    }

    /// <summary>
    ///     Return a list of context menu items for right clicking on track geometry on the map.
    /// </summary>
    public IEnumerable<object> GetContextMenuItems()
    {
        var _contextmenu_view_items = new List<object>();
        // With no selected points the returned list is empty.
        if (TrackpointsSelected)
        {
            _contextmenu_view_items.Add(new MenuItem
            {
                Header = "Delete Selected Track Points",
                Command = DeleteSelectedTrackpointsCommand,
                Icon = new Image
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/Images/dialog-cancel-4.png")),
                    Height = 16,
                    Width = 16
                }
            });
            _contextmenu_view_items.Add(new MenuItem
            {
                Header = "Crop Track To Selection",
                Command = CropTrackCommand,
                Icon = new Image
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/Images/crop-2.png")),
                    Height = 16,
                    Width = 16
                }
            });
        }
        return _contextmenu_view_items;
    }

    #endregion
}
