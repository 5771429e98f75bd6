/*
 * Shows a sidescan mosaic on a map plotter and handles its editing and export. The constructor
 * wraps the mosaic's display properties and builds or adopts a visual layer and a plotter. It then
 * creates a view model for each segment, loading and caching profile legs for each track and
 * channel as it goes. Weak listeners on the segment collection, the plotter's selection and the
 * plotter's property changes keep SegmentViewModels, SelectedSegment and the selected region in
 * step. Filter application and segment removal go through an undo manager. Exports render on a
 * background task and finish on the UI context, with IsLoading and the status bar set at the start
 * and reset at the end of each job.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Models;
using LorroZo.Models.Mosaic;
using LorroZo.Models.Serialization;
using LorroZo.Utils;
using LorroZo.Core.Geo.Geometry;
using LorroZo.WeakEventListeners;
using Views;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// ViewModel for managing a SidescanMosaic.
    /// </summary>
    public sealed class SidescanMosaicViewModel : ViewModelBase3, IDisplayable, IExportable, IMenuProvider, IVisualProviderHost
    {

        /// <summary>
        /// Model being shown. The name, track-review mode and segment list are all read from it.
        /// </summary>
        SidescanMosaic _Mosaic;
        /// <summary>
        /// Last visibility applied. Region selection is ignored while this is false.
        /// </summary>
        bool isShowing;


        /// <summary>
        /// Layer set shared by the tile overlay, the extent source, the waypoint layer and a
        /// plotter built here.
        /// </summary>
        AssetCollectionSet _VisualLayer;
        LorroZo.UserControls.GeoPlotterVisualProvider _AssetManager;
        /// <summary>
        /// Overlay controller. Its native buffer size is passed to every export renderer.
        /// </summary>
        OverlayController _TileCache;
        /// <summary>
        /// Added to the visual layer only while the mosaic is shown. Selecting a segment looks up
        /// that segment's asset here.
        /// </summary>
        ExtentSource _ExtentSource;
        /// <summary>
        /// Backing field for SelectedSegment. It can be null even when the getter returns the first
        /// segment.
        /// </summary>
        MosaicSegmentViewModel _SelectedSegment;

        /// <summary>
        /// Set only when the constructor builds its own plotter, otherwise it stays null.
        /// </summary>
        WaypointLayerViewModel _waypointViewModelManager;
        
        SonarViewerViewModel mWaveformManager;
        UndoRedoManager _multipleEditsUndoManager;
        /// <summary>
        /// Created on first access. Filter application and segment removal are executed through it,
        /// and its menu items are added to the context menu.
        /// </summary>
        public UndoRedoManager UndoManager
        {
            get
            {
                if (_multipleEditsUndoManager == null)
                {
                    _multipleEditsUndoManager = new UndoRedoManager(null);
                }
                return _multipleEditsUndoManager;
            }
        }

        MosaicDisplayViewModel mProperties;

        /// <summary>
        /// Sets up in this order: display properties and their listeners, commands, layer and
        /// overlay, plotter, segment view models, and finally the weak subscriptions. Properties
        /// must exist first because the visibility listener and the commands read it.
        /// </summary>
        public SidescanMosaicViewModel(SidescanMosaic mosaic, AssetCollectionSet visualLayer = null, LorroZo.UserControls.GeoPlotterVisualProvider manager = null, bool show = true, SonarViewerViewModel manager1 = null)
        {
            _Mosaic = mosaic;
            mWaveformManager = manager1;
            Properties = new MosaicDisplayViewModel(mosaic.Properties, null, mosaic.TrackReview);
            // A filter request raised by the display properties reruns OnApplyFilters, so each
            // request becomes one undoable edit.
            Properties.ApplyFilters += new MosaicDisplayViewModel.FilterRefreshHandler(OnApplyFilters); 
            // The mosaic menu's visibility toggle is bound to the properties, so the mosaic
            // follows it.
            Properties.IsShowing = show;
            // Maps changes of IsShowing, such as the menu's toggle, onto SetVisibility. Other
            // property names are ignored.
            Properties.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(MosaicDisplayViewModel.IsShowing))
                    SetVisibility(Properties.IsShowing);
            };
            DropHandler = new SidescanMosaicDropHandler(this);

            // The segment menu's Delete and Edit are routed commands, handled here.
            CommandSink = new CommandSink();
            // SelectedSegment falls back to the first segment, so Delete and Edit are enabled
            // whenever at least one segment exists.
            CommandSink.Register(ApplicationCommands.Delete, o => SelectedSegment != null, o => RemoveSegment(SelectedSegment.SidescanSegment));
            CommandSink.Register(LorroZo.RoutedCommands.RoutedUICommands.Edit, o => SelectedSegment != null, o => EditSegment(SelectedSegment));
        
            if (visualLayer != null)
            {
                _VisualLayer = visualLayer;
            }
            else
            {
                _VisualLayer = new AssetCollectionSet();
            }
            // The overlay is created with the initial visibility so tiles start hidden when the
            // mosaic does.
            _TileCache = new OverlayController(_VisualLayer, this, 500, show);
            _ExtentSource = new ExtentSource(this) { ExtentProvider = true };

            isShowing = show;
            // The extent source is added at 1000 only when starting visible. Later toggles go
            // through SetVisibility, which adds it at 600.
            if (isShowing)
            {
                _VisualLayer.Add(1000, _ExtentSource);
            }
            // Adopting a supplied plotter skips the segment context menu and the waypoint layer,
            // so WaypointViewModelManager stays null in that case.
            if (manager != null)
            {
                _AssetManager = manager;
            }
            else
            {
                _AssetManager = new LorroZo.UserControls.GeoPlotterVisualProvider(_VisualLayer, true, 2, false, null) { ShowCrop = true };
                VisualProvider.ContextMenuGenerator = new SegmentContextMenu(this);
                _waypointViewModelManager = new WaypointLayerViewModel(_VisualLayer, 2000, VisualProvider.SelectionManager, false);
                VisualProvider.GeoPlotterVisualPinDropped += _waypointViewModelManager.OnNewWaypointRequested;
                VisualProvider.SelectionManager.WaypointViewModelManager=_waypointViewModelManager;
            }
            // Existing segments go through the same path the collection listener uses later, so
            // their profiles and the extent are built before any change arrives.
            foreach (var segment in mosaic.SidescanSegments)
            {
                OnSegmentAdded(segment);
            }
            // Works only in RegionSelect mode, while the mosaic is shown and no export is running.
            // A missing or zero-size drag clears the selection. Otherwise the drag is intersected
            // with the extent of the visible segments; for example, segments spanning x 0–10 and a
            // drag over x 5–20 select 5–10. A drag that misses every segment leaves the previous
            // selection unchanged.
            VisualProvider.GeoPlotterVisualSelectionComplete += (db, evt) =>
            {
                if (VisualProvider.VisualPlotterMouseMode == eVisualPlotterMouseMode.RegionSelect && isShowing && !IsLoading)
                {
                    if (evt.extent == null || evt.extent.Width == 0 || evt.extent.Height == 0)
                    {
                        selectedRegion = null;
                        SidescanRegionSelected = false;
                        return;
                    }
                    var thisextent = GetExtentFromSegments();
                    if (thisextent != null && thisextent.Overlaps(evt.extent))
                    {
                        selectedRegion = thisextent.Intersection(evt.extent);
                        SidescanRegionSelected = true;
                    }
                }
            };
            // Removed items are handled before added ones, so a replace event ends with a view
            // model for the new segment.
            Weak_SegmentsCollectionChanged = new WeakEventListener<NotifyCollectionChangedEventArgs>(
                    (s, e) =>
                    {
                        if (e.OldItems != null)
                        {
                            foreach (var oldItem in e.OldItems)
                                OnSegmentRemoved((SidescanTrackView)oldItem);
                        }
                        if (e.NewItems != null)
                        {
                            foreach (var newItem in e.NewItems)
                                OnSegmentAdded((SidescanTrackView)newItem);
                        }

                        // Fallback if removed selected
                        if (SelectedSegment != null && !SegmentViewModels.Contains(SelectedSegment) && SegmentViewModels.Count > 0)
                        {
                            // Points the selection at the first remaining view model when the
                            // selected one is no longer in the collection.
                            SelectedSegment = SegmentViewModels[0];
                        }
                    });
            // The weak event manager keeps the mosaic's collection from holding this view model
            // alive.
            CollectionChangedEventManager.AddListener(
                (INotifyCollectionChanged)mosaic.SidescanSegments,
                Weak_SegmentsCollectionChanged);
            // The plotter may have no selection manager. In that case segment selection on the map
            // never reaches SelectedSegment.
            if (VisualProvider.SelectionManager != null)
            {
                Weak_SelectionPropertyChanged = new WeakEventListener<ItemSelectionArgs>(
                    SelectionManager_PropertyChanged
                );
                AssetSelectionChangedEventManager.AddListener(
                    VisualProvider.SelectionManager,
                    Weak_SelectionPropertyChanged);
            }
            Weak_VisualProviderPropertyChanged = new WeakEventListener<PropertyChangedEventArgs>(
                VisualProvider_PropertyChanged
            );
            // Every property change of the plotter arrives here, and
            // VisualProvider_PropertyChanged keeps only SelectedRegion.
            PropertyChangedEventManager.AddListener(
                (INotifyPropertyChanged)VisualProvider,
                Weak_VisualProviderPropertyChanged,
                string.Empty  // Empty for property name means ALL properties
            );

        }
        /// <summary>
        /// When the plotter's own selected region changes, this mosaic's region is dropped.
        /// ExportSelectedRegion then falls back to the whole visible extent.
        /// </summary>
        private void VisualProvider_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedRegion")
            {
                selectedRegion = null;
                SidescanRegionSelected = false;
            }
        }

        /// <summary>
        /// Reads the model's flag. IsMosaic is always its opposite.
        /// </summary>
        public bool IsTrackReview
        {
            get
            {
                return _Mosaic.TrackReview;
            }
        }

        public bool IsMosaic
        {
            get
            {
                return !_Mosaic.TrackReview;
            }
        }

        public override string ImageSource
        {
            get
            {
                return ResourceStrings.GetString(-904257324);
            }
        }

        /// <summary>
        /// Stores the flag first, so a region drag started while the mosaic is hidden is ignored.
        /// Then it switches the tile overlay and adds or removes the extent source.
        /// </summary>
        public void SetVisibility(bool show)
        {
            isShowing = show;
            if(TileCache!=null)
            TileCache.SetVisibility(show);
            if (show)
            {
                _VisualLayer.Add(600, _ExtentSource);
            }
            else
            {
                _VisualLayer.Remove(_ExtentSource);
            }
        }

        public NotifyingCollection<ColorPalette> PaletteCollection
        {
            get
            {
                return PaletteFactory.RGBPalettes;
            }
        }

        /// <summary>
        /// The setter stores the palette as an RGBDepthPalette, rebuilds the colour lookup from the
        /// value passed in, and raises a change for Properties so bindings through it refresh.
        /// </summary>
        public ColorPalette SelectedPalette
        {
            get
            {
                return Properties.Palette;
            }
            set
            {
                Properties.Palette = value as RGBDepthPalette;
                _Colors = GenerateColors(value);
                OnPropertyChanged(nameof(Properties));
            }
        }


        /// <summary>
        /// Cached 256-entry lookup. It is null until Palette is first read or SelectedPalette is
        /// set.
        /// </summary>
        List<Color> _Colors;
        public List<Color> Palette
        {
            get
            {
                if (_Colors == null)
                {
                    _Colors = GenerateColors(Properties.Palette);
                }
                return _Colors;
            }
        }


        /// <summary>
        /// Entry 0 is always transparent. Entry i from 1 to 255 takes the palette colour at 256 − i
        /// out of 256, so the order is reversed: entry 1 gets 255 and entry 255 gets 1.
        /// </summary>
        private List<Color> GenerateColors(ColorPalette col)
        {
            List<Color> colors = new List<Color>();
            colors.Add(Colors.Transparent);
            for (int i = 1; i < 256; i++)
            {
                colors.Add(col.GetColour(256 - i, 256, 1, false));
            }

            return colors;
        }


        /// <summary>
        /// The setter writes the model, then runs the grid update's execute action directly rather
        /// than through UndoManager, and then raises Name.
        /// </summary>
        public override string Name
        {
            get
            {
                return _Mosaic.Name;
            }
            set
            {
                _Mosaic.Name = value;
                UpdateRasterGridOperation op = new UpdateRasterGridOperation(_Mosaic, "Name Change");
                op.getExecute().Invoke();

                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Cache keyed by track and then by channel. Each entry holds the profile legs and the plan
        /// built for that pair.
        /// </summary>
        Dictionary<GPSDepthTrack, Dictionary<ChannelKey, CachedTrackEntry>> WaveformVisualizationManagers;

        /// <summary>
        /// Creates the cache on first use so callers never see null.
        /// </summary>
        private Dictionary<GPSDepthTrack, Dictionary<ChannelKey, CachedTrackEntry>> GetWaveformVisualizationManagers()
        {
            if (WaveformVisualizationManagers == null)
            {
                WaveformVisualizationManagers = new Dictionary<GPSDepthTrack, Dictionary<ChannelKey, CachedTrackEntry>>();
            }
            return WaveformVisualizationManagers;
        }

        public TrackInterpolator GetTrackGeometry(GPSDepthTrack track)
        {
            return TrackGeometryFactory.GetGeometry(track);
        }

        readonly Dictionary<GPSDepthTrack, SonarTrackModel> _TrackDetails = new Dictionary<GPSDepthTrack, SonarTrackModel>();
        /// <summary>
        /// The sidescan channels of each segment's track, read from its sonar file the first time
        /// they are asked for.
        /// </summary>
        public Dictionary<GPSDepthTrack, SonarTrackModel> TrackDetails
        {
            get
            {
                // Each read adds only tracks not yet present, opening each sonar file once.
                // Entries for tracks whose segments were removed are kept.
                foreach (var track in SegmentViewModels.Select(s => s.SidescanSegment.Track).Where(t => !_TrackDetails.ContainsKey(t)))
                {
                    _TrackDetails[track] = new SonarTrackModel(track, ResourceCleanup.GetSonarFile(track));
                }
                return _TrackDetails;
            }
        }

        /// <summary>
        /// Returns only what is already cached and never loads. A missing track or channel gives
        /// null.
        /// </summary>
        public List<TrackLeg> GetProfile(GPSDepthTrack track, ChannelKey type)
        {
            if (GetWaveformVisualizationManagers().ContainsKey(track))
            {
                var dict = GetWaveformVisualizationManagers()[track];
                if (dict.ContainsKey(type))
                {
                    return dict[type].GetProfiles();
                }
            }
            return null;
        }

        /// <summary>
        /// Caches only when loading returned at least one leg and geometry is non-null. Otherwise
        /// nothing is stored, HasProfile stays false, and the next OnSegmentAdded for that track
        /// tries again.
        /// </summary>
        private void AddProfile(GPSDepthTrack track, ChannelKey type, TrackInterpolator geometry)
        {
            var profiles = LoadProfiles(track, type, geometry);
            if (profiles != null && geometry != null && profiles.Count > 0)
            {
                if (!GetWaveformVisualizationManagers().ContainsKey(track))
                {
                    GetWaveformVisualizationManagers()[track] = new Dictionary<ChannelKey, CachedTrackEntry>();
                }
                GetWaveformVisualizationManagers()[track][type] = new CachedTrackEntry(profiles, new TrackPlan(track, geometry, ChannelConverter.DepthProfileTypeToBGDataTypeMapping(type)));
            }
            
        }

        /// <summary>
        /// Like GetProfile, this returns the cached plan or null and never loads.
        /// </summary>
        public TrackPlan GetProperties(GPSDepthTrack track, ChannelKey type)
        {
            if (GetWaveformVisualizationManagers().ContainsKey(track))
            {
                var dict = GetWaveformVisualizationManagers()[track];
                if (dict.ContainsKey(type))
                {
                    return dict[type].GetPlan();
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when the track's source files are missing. Otherwise it reads the sonar
        /// index for the channel from the workspace database. If there is none, it builds the index
        /// from the sonar file and stores it, so later loads read it from the database.
        /// </summary>
        private List<TrackLeg> LoadProfiles(GPSDepthTrack track, ChannelKey type, TrackInterpolator geometry)
        {
            if (GPSDepthTrackViewModel.EnsureSourceFilesExist(track))
            {
                var sonarFileIndices = new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).GetSonarIndexEntries(track.Id, (int)ChannelConverter.DepthProfileTypeToBGDataTypeMapping(type));
                if (sonarFileIndices.Count == 0)
                {
                    sonarFileIndices = new SonarIndexBuilder().GetSonarFileIndexEntriesFromBG(track, track.Filenames[(int)ChannelConverter.DepthProfileTypeToBGDataTypeMapping(type)], (int)ChannelConverter.DepthProfileTypeToBGDataTypeMapping(type), geometry);
                    new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).InsertSonarFile(sonarFileIndices, track.Id, track.Filenames[(int)ChannelConverter.DepthProfileTypeToBGDataTypeMapping(type)], (int)ChannelConverter.DepthProfileTypeToBGDataTypeMapping(type));
                }
                List<TrackLeg> waveformElevationProfiles = new List<TrackLeg>();
                double lastBearing = Double.MinValue;
                TrackLeg lastP = null;

                // Pingless entries are dropped before the loop, so consecutive legs in the result
                // come from consecutive entries that have pings.
                sonarFileIndices.RemoveAll(entry => entry.num_pings < 1);
                for (int i = 0; i < sonarFileIndices.Count; i++)
                {
                    var entry = sonarFileIndices[i];
                    // A zero-length entry yields no leg, and lastP and lastBearing keep pointing
                    // at the previous leg.
                    if (entry.time_offset_ms != entry.end_time)
                    {
                        var p1 = geometry.GetPointAt(entry.time_offset_ms);
                        var p2 = geometry.GetPointAt(entry.end_time);



                        // Measured from the end point back to the start point, and the distance
                        // uses the same order.
                        double bearing = GPSCoordinate.bearing_point_to_point_degrees(p2.Latitude, p2.Longitude, p1.Latitude, p1.Longitude);

                        double distance = GPSCoordinate.distance_point_to_point_metres(p2.Latitude, p2.Longitude, p1.Latitude, p1.Longitude);

                        // Convert time_offset_ms values to heading angles
                        double startHeading = geometry.GetHeadingOrBearing(entry.time_offset_ms);
                        double endHeading = geometry.GetHeadingOrBearing(entry.end_time);

                        // Turn radius from the chord and the heading change (smaller for a sharper
                        // turn); equal headings give infinity, a straight run.
                        double distanceAdjustment = Math.Abs(distance / (2 * Math.Sin(GPSCoordinate.DegreesToRadians(Math.Abs(endHeading - startHeading)))));

                        // Create a new profile with adjusted distance
                        TrackLeg p = TrackLegFactory.FromSonarFileIndex(type, entry, bearing, distanceAdjustment, 1, p1, p2);

                        // Average heading between the current and previous waveform start points if not first
                        if (lastBearing != Double.MinValue && lastP != null)
                        {
                            
                                // Wraps the difference into −180..180. For example, a last bearing
                                // of 350 and a bearing of 10 give 340, then −20, which halves to
                                // −10.
                                var deg = (lastBearing - bearing);
                                if (Math.Abs(deg)>180)
                                {
                                    deg = deg - (360 * Math.Sign(deg));
                                }
                                deg = deg / 2;
                                p.SetHeadingFromBearingBehind(deg);
                                // The previous leg's front heading is taken from this leg's behind
                                // heading, so the two legs share one heading at their joint.
                                lastP.SetHeadingFromBearingInFront(p.GetHeadingFromBearingBehind());
                            
                        }
                        waveformElevationProfiles.Add(p);

                        lastP = p;
                        lastBearing = bearing;
                    }
                }

                return waveformElevationProfiles;
            }
            return null;
        }

        /// <summary>
        /// Both the track and the channel must be cached. A track cached for other channels still
        /// counts as missing.
        /// </summary>
        private bool HasProfile(GPSDepthTrack track, ChannelKey type)
        {
            return (GetWaveformVisualizationManagers().ContainsKey(track) && GetWaveformVisualizationManagers()[track].ContainsKey(type));
        }
        /// <summary>
        /// Gets the underlying SidescanMosaic model
        /// </summary>
        public SidescanMosaic Mosaic => _Mosaic;

        public MosaicDisplayViewModel Properties
        {
            get
            {
                return mProperties;
            }
            private set
            {
                mProperties = value;
            }
        }

        public AssetCollectionSet VisualLayer => _VisualLayer;

        /// <summary>
        /// The setter only swaps the field and raises a change. Listeners subscribed in the
        /// constructor stay on the old plotter.
        /// </summary>
        public LorroZo.UserControls.GeoPlotterVisualProvider VisualProvider
        {
            get
            {
                return _AssetManager;
            }
            set
            {
                _AssetManager = value;
                OnPropertyChanged(ResourceStrings.GetString(-904245854));
            }
        }

        public WaypointLayerViewModel WaypointViewModelManager => _waypointViewModelManager;

        /// <summary>
        /// Gets the CommandSink for routing binding
        /// </summary>
        public CommandSink CommandSink { get; }

        /// <summary>
        /// Takes tracks dragged onto the mosaic's view.
        /// </summary>
        public SidescanMosaicDropHandler DropHandler { get; }

        /// <summary>
        /// Opens the segment's window editor, whose slider narrows the visible part of the segment.
        /// </summary>
        private void EditSegment(MosaicSegmentViewModel segment)
        {
            // Opens a non-modal window owned by the main window and bound to the segment, so
            // several editors can be open at once.
            new Window
            {
                Title = Name,
                Content = new App.Commands.MosaicSegmentView { DataContext = segment },
                SizeToContent = SizeToContent.WidthAndHeight,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            }.Show();
        }

        internal OverlayController TileCache => _TileCache;

        /// <summary>
        /// Centres the plotter on the point, passing Y first and then X.
        /// </summary>
        internal void AddTransformPoint(System.Windows.Point point)
        {
            _AssetManager.center_on_position(point.Y, point.X);
        }







        /// <summary>
        /// Each read returns a new command that applies the filters immediately.
        /// </summary>
        public ICommand ApplyFilters
        {
            get
            {
                return new RelayCommand((c) => OnApplyFilters());
            }
        }
        /// <summary>
        /// Every segment view model adds to the shared old and new lists. All changes then go to
        /// the undo manager as one MosaicEditUndo, so a single undo reverts the whole filter pass.
        /// </summary>
        public void OnApplyFilters()
        {
            List<SidescanTrackView> oldSegments = new List<SidescanTrackView>();
            List<SidescanTrackView> newSegments = new List<SidescanTrackView>();
            foreach (var item in SegmentViewModels)
            {
                item.GetFilteredSegments(oldSegments, newSegments);
            }
            UndoManager.Execute(new MosaicEditUndo(Mosaic, newSegments, oldSegments));
        }


        /// <summary>
        /// Set by region dragging and cleared when the plotter's selected region changes. Each set
        /// raises a change.
        /// </summary>
        public bool SidescanRegionSelected
        {
            get
            {
                return sidescanRegionSelected;
            }
            set
            {
                sidescanRegionSelected = value;
                OnPropertyChanged(nameof(SidescanRegionSelected));
            }
        }

        /// <summary>
        /// Reads selectedRegion when executed, not when created. A null region exports the whole
        /// visible extent. Disabled while an export runs.
        /// </summary>
        public ICommand ExportSelectedRegion
        {
            get
            {
                return new RelayCommand((c) => ApplyMosaicToSelectedRegion(selectedRegion), (c) => !IsLoading);

            }
        }
        /// <summary>
        /// Adds a view model for a segment and updates the extent.
        /// </summary>
        public void OnSegmentAdded(SidescanTrackView segment)
        {
            // Loads profiles only for channels not yet cached for this track, so segments sharing
            // a track reuse its legs.
            foreach (var type in segment.GetChannelKeys())
            {
                if (!HasProfile(segment.Track, type))
                {
                    AddProfile(segment.Track, type, TrackGeometryFactory.GetGeometry(segment.Track));
                }
            }
            SegmentViewModels.Add(new MosaicSegmentViewModel(this, segment));
            // Recomputed over every segment view model, hidden ones included.
            Extent = GetExtentFromSegmentViewModels();
        }
        /// <summary>
        /// Matches by reference. A segment with no view model is ignored. A removed selection is
        /// cleared so the getter falls back to the first segment.
        /// </summary>
        public void OnSegmentRemoved(SidescanTrackView segment)
        {
            MosaicSegmentViewModel model = SegmentViewModels.FirstOrDefault(v => v.SidescanSegment == segment);
            if (model != null)
            {
                SegmentViewModels.Remove(model);
                if (SelectedSegment == model)
                {
                    SelectedSegment = null;
                }
            }
        }

        /// <summary>
        /// Removes a segment from the underlying model and this VM's collection.
        /// </summary>
        public void RemoveSegment(SidescanTrackView segment)
        {
            // Wraps the single segment so one undo operation covers it.
            List<SidescanTrackView> result = new List<SidescanTrackView>();  
            result.Add(segment);
            RemoveSegments(result);

        }
        /// <summary>
        /// The whole list is handed to the undo manager as one SegmentRemoveUndo on the mosaic.
        /// </summary>
        public void RemoveSegments(List<SidescanTrackView> segments)
        {
            UndoManager.Execute(new SegmentRemoveUndo(Mosaic, segments));
           
        }
        /// <summary>
        /// Gets the combined extent of all SegmentViewModels
        /// </summary>
        private GeographicExtent GetExtentFromSegmentViewModels()
        {
            GeographicExtent extent = null;
            foreach (var item in SegmentViewModels)
            {
                if (extent == null)
                {
                    extent = item.Extent;
                }
                else
                {
                    extent = extent.Union(item.Extent);
                }
            }
            return extent;
        }






        /// <summary>
        /// Because SelectedSegment falls back to the first segment, this is true whenever any
        /// segment exists.
        /// </summary>
        public bool SegmentSelected => SelectedSegment != null;

        /// <summary>
        /// The segment under the mouse on the map, as the renderer last found it.
        /// </summary>
        public MosaicSegmentViewModel MouseOverSegment { get; set; }

        /// <summary>
        /// The getter falls back to the first segment when nothing is stored. The setter pushes a
        /// new selection to the plotter. SelectionManager_PropertyChanged assigns only when the
        /// segment differs, so the two do not loop.
        /// </summary>
        public MosaicSegmentViewModel SelectedSegment
        {
            get
            {
                if (_SelectedSegment == null && SegmentViewModels.Count > 0)
                {
                    return SegmentViewModels[0];
                }
                return _SelectedSegment;
            }
            set
            {
                if (value != _SelectedSegment)
                {
                    _SelectedSegment = value;
                    if (VisualProvider.SelectionManager != null)
                    {
                        // Looks up the plotter asset for the segment through the extent source.
                        VisualProvider.SelectionManager.SelectAsset(_ExtentSource.GetAssetByTrackedComponentId(_SelectedSegment), false, true);
                    }
                    OnPropertyChanged(nameof(SelectedSegment));
                }
            }
        }
        /// <summary>
        /// Created on first access, so the constructor's segment loop can add to it.
        /// </summary>
        NotifyingCollection<MosaicSegmentViewModel> _SegmentViewModels;
        public NotifyingCollection<MosaicSegmentViewModel> SegmentViewModels
        {
            get
            {
                if (_SegmentViewModels == null)
                {
                    _SegmentViewModels = new NotifyingCollection<MosaicSegmentViewModel>();
                }
                return _SegmentViewModels;
            }
        }

        GeographicExtent _Extent;
        public GeographicExtent Extent
        {
            get
            {
                return _Extent;
            }
            set
            {
                _Extent = value;
                OnPropertyChanged(nameof(Extent));
            }
        }
        /// <summary>
        /// The interface version passes no menu, and the public version never reads its argument.
        /// </summary>
        IEnumerable<object> IMenuProvider.ProvideMenuItems()
        {
            return ProvideMenuItems(null);
        }

        /// <summary>
        /// Builds new controls on every call. Each slider and the visibility item bind straight to
        /// Properties, so menu changes take effect without extra code here.
        /// </summary>
        public IEnumerable<object> ProvideMenuItems(ContextMenu menu)
        {
            List<object> contextMenu = new List<object>();
            var toggleVisibility = new MenuItem
            {
                Header = "Toggle Visibility",
                Icon = new Image
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/IconSet/shapes118.png")),
                    Width = 23,
                    Height = 23,
                    Margin = new Thickness(-4)
                },
                IsCheckable = true,
            };
            // Checking this item changes Properties.IsShowing, which the constructor's listener
            // turns into SetVisibility.
            toggleVisibility.SetBinding(MenuItem.IsCheckedProperty, new Binding("IsShowing") { Source = Properties });

            contextMenu.Add(toggleVisibility);
            #region Toggles
            contextMenu.Add(new Separator());

            // Along-track padding
            var alongTrackSlider = new Slider
            {
                Width = 150,
                Minimum = -128,
                Maximum = 128,
            };
            alongTrackSlider.SetBinding(RangeBase.ValueProperty, new Binding("AlongTrackPadding") { Source = Properties });
            var alongTrackPadding = new MenuItem
            {
                Header = alongTrackSlider,
                Icon = new Image
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/IconSet/area10.png")),
                    Width = 23,
                    Height = 23,
                    Margin = new Thickness(-4)
                }
            };
            contextMenu.Add(alongTrackPadding);

            // Cross-track padding
            var crossTrackSlider = new Slider
            {
                Width = 150,
                Minimum = -128,
                Maximum = 128,
            };
            crossTrackSlider.SetBinding(RangeBase.ValueProperty, new Binding("CrossTrackPadding") { Source = Properties });
            var crossTrackPadding = new MenuItem
            {
                Header = crossTrackSlider,
                Icon = new Image
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/IconSet/area9.png")),
                    Width = 23,
                    Height = 23,
                    Margin = new Thickness(-4)
                }
            };
            contextMenu.Add(crossTrackPadding);

            // Opacity
            contextMenu.Add(new Separator());

            // Opacity runs from 0 to 1. The depth-line slider below runs from 0 to 10.
            var opacitySlider = new Slider
            {
                Width = 150,
                Minimum = 0,
                Maximum = 1,
                Background = SegmentContextMenu.PercentOpacityBrush,
            };
            opacitySlider.SetBinding(RangeBase.ValueProperty, new Binding("Opacity") { Source = Properties });
            var opacity= new MenuItem
            {
                Header = opacitySlider
            };
            contextMenu.Add(opacity);

            var depthLineOpacitySlider = new Slider
            {
                Width = 150,
                Minimum = 0,
                Maximum = 10,
                Background = SegmentContextMenu.PercentDepthOpacityBrush,
            };
            depthLineOpacitySlider.SetBinding(RangeBase.ValueProperty, new Binding("DepthLineOpacity") { Source = Properties });
            var depthLineOpacity= new MenuItem
            {
                Header = depthLineOpacitySlider
            };
            contextMenu.Add(depthLineOpacity);

            #endregion 
            #region Actions

            contextMenu.Add(new Separator());
            // Uses TileMosaic, so this item always starts from the whole visible extent, not the
            // dragged region.
            contextMenu.Add(new MenuItem
            {
                Header = "Export Region",
                Command = TileMosaic,
                Icon = new Image
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/IconSet/line129.png")),
                    Width = 18,
                    Height = 18,
                    Margin = new Thickness(-2)
                },
            });
            contextMenu.Add(new Separator());
            // Selects the mosaic in the workspace as its only selected object.
            contextMenu.Add(new MenuItem
            {
                Header = "Make Visible To Export/Import",
                Command = new RelayCommand((o) => { WorkspaceManager.Instance.SelectObjects(new List<NamedRecord>() { Mosaic }, true); }),
                Icon = new Image
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/IconSet/point11.png")),
                    Width = 16,
                    Height = 16,                    
                },
            });
            contextMenu.Add(new Separator());
            foreach (var item in VisualProvider.ProvideMenuItems())
            {
                contextMenu.Add(item);
            }
            contextMenu.Add(new Separator());

            foreach (var item in UndoManager.CreateMenuItems())
            {
                contextMenu.Add(item);
            }

            // Waypoint undo items, with their separator, appear only when there is something to
            // undo or redo.
            if (WaypointLayerViewModel.GetUndoManager().CanRedo() || WaypointLayerViewModel.GetUndoManager().CanUndo())
            {
                contextMenu.Add(new Separator());
                foreach (var item in WaypointLayerViewModel.GetUndoManager().CreateMenuItems())
                {
                    contextMenu.Add(item);
                }
            }
            #endregion
            return contextMenu;
            
        }
        /// <summary>
        /// True while an export is being prepared or run. It disables both export commands and
        /// region dragging.
        /// </summary>
        private bool IsLoading;

        public ICommand TileMosaic
        {
            get
            {
                return new RelayCommand((c) => ApplyMosaicToSelectedRegion(null), (c) => !IsLoading);

            }
        }
        /// <summary>
        /// Only visible segments contribute, and each may add several extents.
        /// </summary>
        public List<GeographicExtent> GetExtents()
        {
            List<GeographicExtent> extents = new List<GeographicExtent>();
            foreach (var item in SegmentViewModels)
            {
                if (item.Visible)
                {
                    extents.AddRange(item.GetExtents());
                }
            }
            return extents;
        }
        /// <summary>
        /// Union of the visible segments' extents, or null when none are visible.
        /// </summary>
        internal GeographicExtent GetExtentFromSegments()
        {
            var list = GetExtents();
            GeographicExtent result = null;
            foreach (var item in list)
            {
                if (result == null)
                {
                    result = item;
                }
                else
                {
                    result = result.Union(item);
                }
            }
            return result;
        }

        /// <summary>
        /// The base image, region file and working directories are prepared on the calling thread.
        /// Rendering then runs in the background, and the tiling process starts from the UI-context
        /// continuation. A missing threshold file resets IsLoading and throws before anything is
        /// created.
        /// </summary>
        internal void ProcessGridExportCommand(string outDir, GeographicExtent selectedRegion, bool compress)
        {
            IsLoading = true;
            // Validate the threshold file
            string fileThresholds = AppState.GetIMCLocation();
            if (string.IsNullOrEmpty(fileThresholds) || !File.Exists(fileThresholds))
            {
                IsLoading = false;
                throw new Exception("No valid threshold file supplied");
            }

            // Saves the status bar's indeterminate flag so every exit path can restore it.
            bool wasIndeterminate = MainViewModel.StatusBarViewModel.IsIndeterminate;
            MainViewModel.StatusBarViewModel.IsIndeterminate = true;
            MainViewModel.StatusBarViewModel.SetStatus("Processing grid", 0);

            string workingDir;
            string imageDir;
            MosaicPaths.CreateWorkingDirectories(out workingDir, out imageDir);
            // White canvas sized for the region, which the renderer below draws into.
            MosaicFileService.CreateBaseImage(imageDir + ResourceStrings.GetString(-904169699), MosaicFileService.GetImageSize(selectedRegion), Colors.White);
            string regionFile = Path.Combine(workingDir, ResourceStrings.GetString(-904170306));
            MosaicFileService.WriteRegionFile(regionFile, selectedRegion);

            // Now we actually do the processing in a background task
            Task.Factory.StartNew(() =>
            {
                // Runs on a worker thread. GetExtents is read at this point, so visibility changes
                // made after the call and before the task starts are included.
                MosaicRenderer renderer = new MosaicRenderer(new ExtentPreviewRenderer(GetExtents(), TileCache.GetNativeBufferSize(), selectedRegion, false, compress));
                renderer.RenderToFile(Path.Combine(imageDir, ResourceStrings.GetString(-904254489)), selectedRegion, 8, false, false, true);
            }).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    // A failed render is reported, and the tiler is not run on a missing image.
                    ExceptionReporter.ReportException(task.Exception.GetBaseException());
                    IsLoading = false;
                    MainViewModel.StatusBarViewModel.IsIndeterminate = wasIndeterminate;
                    return;
                }
                MainViewModel.StatusBarViewModel.SetStatus(ResourceStrings.GetString(-904254586), 0);
                // The tiler reads the threshold file, working and image directories, and region
                // file prepared above. Its output is copied out when it exits.
                RunProcess(MosaicPaths.CreateTilingProcess(fileThresholds, workingDir, imageDir, 0.125f, 16f, regionFile, imc.imc_options.eAtlasVersion.eAV_12), workingDir, outDir, wasIndeterminate);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// The Exited handler copies every file from a subfolder of the working directory into a
        /// subfolder of outDir, overwriting existing files, and then deletes the working directory.
        /// It runs on whatever thread Process raises Exited on, not the UI context.
        /// </summary>
        public void RunProcess(Process process, string workingDir, string outDir, bool wasIndeterminate)
        {
            try
            {
                // Must be set before Start so that Exited is raised at all.
                process.EnableRaisingEvents = true;
                process.Exited += (sender, args) =>
                {
                    IsLoading = false;
                    if (process != null)
                    {
                        process.Close();
                    }
                    try
                    {
                        string targetDir = Path.Combine(outDir, ResourceStrings.GetString(-904170359));
                        if (!Directory.Exists(targetDir))
                        {
                            Directory.CreateDirectory(targetDir);
                        }
                        // Checked again after creating, so a folder that still does not exist is
                        // reported instead of failing inside the copy loop.
                        if (!Directory.Exists(targetDir))
                        {
                            throw new Exception(string.Format(ResourceStrings.GetString(-904170340), targetDir));
                        }
                        foreach (string file in Directory.GetFiles(Path.Combine(workingDir, ResourceStrings.GetString(-904170254))))
                        {
                            File.Copy(file, Path.Combine(targetDir, Path.GetFileName(file)), true);
                        }
                        Directory.Delete(workingDir, true);
                    }
                    catch (Exception ex)
                    {
                        ExceptionReporter.ReportException(ex);
                    }
                    finally
                    {
                        IsLoading = false;
                        MainViewModel.StatusBarViewModel.IsIndeterminate = wasIndeterminate;
                        MainViewModel.StatusBarViewModel.SetStatus(ResourceStrings.GetString(-904254477), 100);
                    }
                };
                // Started only after the handler is attached, so a fast exit is not missed.
                process.Start();
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportException(ex);
                KillProcess(process);
                IsLoading = false;
                MainViewModel.StatusBarViewModel.IsIndeterminate = wasIndeterminate;
            }
        }

        /// <summary>
        /// Kill errors, such as the process never starting or having exited already, are swallowed.
        /// Close still runs.
        /// </summary>
        public void KillProcess(Process process)
        {
            if (process != null)
            {
                try
                {
                    process.Kill();
                }
                catch (Exception)
                {
                }
                process.Close();
            }
        }

        /// <summary>
        /// Unlike the grid export, this does not restore the previous indeterminate flag and always
        /// clears it.
        /// </summary>
        internal void ExportResampled(string filename, double cellSize, GeographicExtent selectedRegion, bool compress)
        {
            IsLoading = true;
            MainViewModel.StatusBarViewModel.IsIndeterminate = true;

            Task.Factory.StartNew(() =>
            {
                MosaicResampler resampler = new MosaicResampler(new ExtentPreviewRenderer(GetExtents(), TileCache.GetNativeBufferSize(), selectedRegion, false, compress));
                resampler.Resample(filename, cellSize, selectedRegion);
            }).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    // A failed export is reported, not shown as complete.
                    ExceptionReporter.ReportException(task.Exception.GetBaseException());
                    IsLoading = false;
                    MainViewModel.StatusBarViewModel.IsIndeterminate = false;
                    return;
                }
                IsLoading = false;
                MainViewModel.StatusBarViewModel.IsIndeterminate = false;
                MainViewModel.StatusBarViewModel.SetStatus(string.Format(ResourceStrings.GetString(-904254679), Path.GetFileName(filename)), 100);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        internal void ExportImage(string filename, double resolution, GeographicExtent selectRegion, bool exportCurrentViewSettings, bool handleDateRange, bool compress)
        {
            // The parameters are copied into locals that the background lambda captures.
            string file = filename;
            double size = resolution;
            GeographicExtent region = selectRegion;
            bool useViewSettings = exportCurrentViewSettings;
            bool handleDateFilter = handleDateRange;
            bool compressOutput = compress;

            IsLoading = true;
            MainViewModel.StatusBarViewModel.SetStatus(string.Format(ResourceStrings.GetString(-904255175), Path.GetFileName(file)), 0);
            MainViewModel.StatusBarViewModel.IsIndeterminate = true;

            Task.Factory.StartNew(() =>
            {
                // The view-settings flag goes both to the preview renderer and to RenderToFile.
                MosaicRenderer renderer = new MosaicRenderer(new ExtentPreviewRenderer(GetExtents(), TileCache.GetNativeBufferSize(), region, useViewSettings, compressOutput));
                renderer.RenderToFile(file, region, size, handleDateFilter, useViewSettings, false);
            }).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    // A failed export is reported, not shown as complete.
                    ExceptionReporter.ReportException(task.Exception.GetBaseException());
                    IsLoading = false;
                    MainViewModel.StatusBarViewModel.IsIndeterminate = false;
                    return;
                }
                MainViewModel.StatusBarViewModel.IsIndeterminate = false;
                MainViewModel.StatusBarViewModel.SetStatus(string.Format(ResourceStrings.GetString(-904254716), Path.GetFileName(file)), 100);
                IsLoading = false;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Leaves the status bar's indeterminate flag untouched. The exported file is opened only
        /// after a successful run and only when asked.
        /// </summary>
        internal void ExportRegion(string filename, GeographicExtent selectedRegion, bool openWhenDone, bool compress)
        {
            IsLoading = true;

            Task.Factory.StartNew(() =>
            {
                new RegionExportJob(filename, new ExtentPreviewRenderer(GetExtents(), TileCache.GetNativeBufferSize(), selectedRegion, false, compress), selectedRegion).Run();
            }).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    // A failed export is reported, not shown as complete.
                    ExceptionReporter.ReportException(task.Exception.GetBaseException());
                    IsLoading = false;
                    return;
                }
                if (openWhenDone)
                {
                    ExportTrackCommandSource.OpenExportedFile(filename);
                }
                IsLoading = false;
                MainViewModel.StatusBarViewModel.SetStatus(string.Format(ResourceStrings.GetString(-904254619), Path.GetFileName(filename)), 100);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }


        /// <summary>
        /// Intersects the visible extent with the selection, if there is one. Nothing opens when no
        /// segment is visible or the result has zero width. Otherwise it shows a modal export
        /// dialog bound to a RegionExporter for that extent.
        /// </summary>
        private void ApplyMosaicToSelectedRegion(GeographicExtent selected)
        {
            var thisextent = GetExtentFromSegments();
            if (thisextent != null && selected != null)
            {
                thisextent = thisextent.Intersection(selected);
            }
            if (thisextent != null && thisextent.Width > 0)
            {
                RegionExporter rend = new RegionExporter(this, thisextent);
                RegionExportDialog wind = new RegionExportDialog();
                wind.DataContext = rend;
                wind.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                wind.Owner = Application.Current.MainWindow;
                wind.ShowDialog();
            }
        }





        /// <summary>
        /// The listeners are held in fields so they stay reachable for as long as this view model,
        /// because the weak event managers do not keep them alive.
        /// </summary>
        private bool sidescanRegionSelected;
        private WeakEventListener<ItemSelectionArgs> Weak_SelectionPropertyChanged;
        private WeakEventListener<PropertyChangedEventArgs> Weak_VisualProviderPropertyChanged;
        private WeakEventListener<NotifyCollectionChangedEventArgs> Weak_SegmentsCollectionChanged;
        /// <summary>
        /// Intersection of the last region drag with the visible extent, or null when cleared.
        /// </summary>
        GeographicExtent selectedRegion;

        /// <summary>
        /// Reacts only when the selected asset is a segment adapter. Selecting any other asset
        /// leaves SelectedSegment as it was.
        /// </summary>
        private void SelectionManager_PropertyChanged(object sender, ItemSelectionArgs e)
        {
            SegmentViewModelAdapter asset = VisualProvider.SelectionManager.SelectedAsset as SegmentViewModelAdapter;
            if (asset != null && asset.MosaicSegmentViewModel != _SelectedSegment)
            {
                SelectedSegment = asset.MosaicSegmentViewModel;
            }
        }



    }
}
