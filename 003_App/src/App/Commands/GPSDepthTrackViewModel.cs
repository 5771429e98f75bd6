/*
 * Backs the view of one recorded GPS depth track by assembling a layered map around a single
 * GeoPlotterVisualProvider and exposing the track's settings to bindings. The layers are track
 * points, waypoints, an optional sidescan mosaic and optional hardness layers. Edits to the name,
 * times, time zone, tide, keel offset and cone angle are carried out by command objects. Some of
 * these commands go through the undo manager and others are invoked directly. Model property
 * changes return through a weak listener that re-raises the matching view property names. Sonar
 * features switch on only when the track has sonar index entries and its source files exist or are
 * relocated by the user. The class also drives playback through a GpsTrackPlayer, builds context
 * menus and round-trips its view state as XML.
 */
namespace LorroZo.ViewModels
{
    using App.Commands;
    using Views;
    using LorroZo.ViewModels.Mosaic;
    using LorroZo.ViewModels.ViewModelStateSerializers;
    using LorroZo.Models.Mosaic;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using LorroZo.Models;
    using LorroZo.Models.Serialization;
    using System.Windows.Controls;
    using System.Threading;
    using System.Windows.Media;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Each getter either reads the model or a child view model, so most setters change state
    /// elsewhere and rely on events or explicit OnPropertyChanged calls to refresh bindings.
    /// </summary>
    public sealed class GPSDepthTrackViewModel : ViewModelBase3, IDisplayable, IVisualProviderHost, IMenuProvider
    {
        DepthAdjusterViewModel _adjuster_vm;
        WaypointLayerViewModel _waypoint_viewmodel_manager;
        UndoRedoManager _undo_manager;
        /// <summary>
        /// These fields keep the listeners alive for as long as this view model lives.
        /// PropertyChangedEventManager holds a listener only weakly, so without the fields the
        /// listener could be collected and model updates would stop arriving.
        /// </summary>
        readonly WeakEventListener<PropertyChangedEventArgs> _model_listener;
        readonly WeakEventListener<EventArgs> _modified_listener;
        AssetCollectionSet _layers;
        SidescanMosaicViewModel _sidescan_vm;
        /// <summary>
        /// Set when tiling is queued; while it is true, the TileMosaic command cannot execute.
        /// </summary>
        bool _is_creating_tiled_mosaic;
        bool _sonar_pane_expanded;
        LorroZo.UserControls.GeoPlotterVisualProvider _visual_provider;
        BottomHardnessLayers _hardness_vm;
        GpsTrackPlayer _play_method;
        /// <summary>
        /// Passed to the player when it is first created and pushed to it on every later change.
        /// </summary>
        int _speed = 1;
        /// <summary>
        /// Static, so the callback is created once on the first tiling request and shared by every
        /// instance.
        /// </summary>
        static WaitCallback _tile_task;

        public GPSDepthTrackViewModel(GPSDepthTrack track)
        {
            // Model is assigned first because every following step reads it.
            Model = track;
            _layers = new AssetCollectionSet();
            // The provider must exist before the track point view model, which receives it and its
            // selection manager.
            VisualProvider = new LorroZo.UserControls.GeoPlotterVisualProvider(_layers, true, 2, false, null) { ShowCrop = true, ShowDropPin = true };
            // Reading UndoManager here creates it lazily, so the track point view model and later
            // rename and tide commands share one undo history.
            track_point_display_vm = new TrackPointsViewModel(track, UndoManager, VisualProvider, PaletteFactory.DefaultTrackPalette, _layers, null);
            // The track points collection is registered under order key 50; ShowTrackPoints later
            // adds and removes the same collection under the same key.
            _layers.Add(50, track_point_display_vm.visual_asset_collection_trackpoints);
            _waypoint_viewmodel_manager = new WaypointLayerViewModel(_layers, 900, VisualProvider.SelectionManager, false);
            // Dropping a pin on the map is routed to the waypoint manager as a request for a new
            // waypoint.
            VisualProvider.GeoPlotterVisualPinDropped += new ItemEventHandler(WaypointViewModelManager.OnNewWaypointRequested);
            VisualProvider.SelectionManager.WaypointViewModelManager = _waypoint_viewmodel_manager;
            VisualProvider.ContextMenuGenerator = new GpsDepthTrackContextMenuGenerator(this);
            _model_listener = new WeakEventListener<PropertyChangedEventArgs>(new EventHandler<PropertyChangedEventArgs>(Model_PropertyChanged));
            // An empty property name makes PropertyChangedEventManager deliver changes to every
            // model property, and Model_PropertyChanged then sorts them by name.
            PropertyChangedEventManager.AddListener(Model, _model_listener, string.Empty);
            _modified_listener = new WeakEventListener<EventArgs>(new EventHandler<EventArgs>(m_Model_Modified));
            GlobalEventHub.Register2(_modified_listener);
            var tide_vm = new TideControlViewModel(Model.TimeZone, null);
            // The tide window is null when the start time is unset (DateTimeOffset.MinValue) or
            // there is no tide info. Otherwise it spans one hour before the start to one hour
            // after the end, so a track running 10:00 to 12:00 gives 09:00 to 13:00.
            tide_vm.TideTimeRange = Model.StartTime == DateTimeOffset.MinValue ? null : Model.TideInfo == null ? null : new TideOffsetTimeRange(Model.TideInfo, Model.StartTime.AddHours(-1), Model.EndTime.AddHours(1));
            tide_vm.ShowUserControl = Model.TideInfoSource == eTideInfoSource.User;
            tide_vm.TrackStartTime = Model.StartTime;
            tide_vm.TrackEndTime = Model.EndTime;
            TideControlViewModel = tide_vm;
            // Because of short-circuiting, EnsureSourceFilesExist, which may open dialogs, runs
            // only when the track has at least one sonar index entry.
            if (Model.SonarIndexEntries != null && Model.SonarIndexEntries.Count > 0 && EnsureSourceFilesExist(Model))
            {
                HasSonar = true;
                SonarViewerViewModel = new SonarViewerViewModel(this, ResourceCleanup.GetSonarFile(Model));
                if (Model.HasSidescan)
                {
                    var mosaic = new SidescanMosaic(Model);
                    // A mosaic with no segments leaves _sidescan_vm null and HasSidescan false.
                    if (mosaic.SidescanSegments.Count > 0)
                    {
                        _sidescan_vm = new SidescanMosaicViewModel(mosaic, _layers, VisualProvider, false, SonarViewerViewModel);
                        HasSidescan = true;
                    }
                }
                VisualProvider.ShowDraw = true;
                VisualProvider.ShowMeasureHeight = true;
            }
            // Hardness layers are built from the model's hardness manager and also handed to the
            // track point view model.
            if (Model.hardness_manager.HasHardness)
            {
                _hardness_vm = new BottomHardnessLayers(Model.hardness_manager);
                track_point_display_vm.hardness_manager_view_model = _hardness_vm;
            }
        }

        public SonarViewerViewModel SonarViewerViewModel { get; private set; }
        public DepthAdjusterViewModel DepthAdjusterViewModel
        {
            // Created on first read and reused after that.
            get { return _adjuster_vm ?? (_adjuster_vm = new DepthAdjusterViewModel(Model)); }
        }
        VehiclePositionTracker _centred_follower;
        /// <summary>
        /// Calling this again while following is active does nothing, so only one tracker layer
        /// (order key 2000) is ever added by this method.
        /// </summary>
        internal void StartCentredFollow(IHandlerStore manager, RotateTransform transform)
        {
            if (_centred_follower == null)
            {
                _centred_follower = new VehiclePositionTracker(VisualProvider, manager, transform) { KeepCentred = true };
                VisualProvider.AddVisualLayer(2000, _centred_follower);
            }
        }
        /// <summary>
        /// Removes the tracker layer and clears the field so a later StartCentredFollow builds a
        /// fresh tracker.
        /// </summary>
        internal void StopCentredFollow()
        {
            if (_centred_follower != null)
            {
                VisualProvider.RemoveVisualLayer(_centred_follower);
                _centred_follower = null;
            }
        }
        #region Properties

        public ColorPalette SelectedPalette
        {
            // The palette is read from and written to the sidescan view model while sidescan is
            // shown, and to the track point view model otherwise.
            get { return ShowSidescan ? (ColorPalette)SidescanMosaicViewModel.SelectedPalette : track_point_display_vm.TrackPointPalette; }
            set
            {
                if (ShowSidescan)
                    SidescanMosaicViewModel.SelectedPalette = value;
                else
                    track_point_display_vm.TrackPointPalette = value;
                OnPropertyChanged("SelectedPalette");
            }

        }

        public NotifyingCollection<ColorPalette> PaletteCollection
        {
            // Switches with ShowSidescan in the same way as SelectedPalette, so the two stay from
            // the same source.
            get { return ShowSidescan ? SidescanMosaicViewModel.PaletteCollection : PaletteFactory.DepthPalettes; }
        }

        public WaypointLayerViewModel WaypointViewModelManager
        {
            get { return _waypoint_viewmodel_manager; }
        }

        public UndoRedoManager UndoManager
        {
            get
            {
                // First reached from the constructor, so every later caller gets that same
                // instance.
                if (_undo_manager == null)
                    _undo_manager = new UndoRedoManager(null);
                return _undo_manager;
            }
        }


        public TrackPointsViewModel track_point_display_vm { get; private set; }


        bool _show_sidescan;
        public bool ShowSidescan
        {
            get { return _show_sidescan; }
            set
            {
                _show_sidescan = value;
                if (_sidescan_vm != null)
                {
                    _sidescan_vm.SetVisibility(value);
                }
                // PaletteCollection and SelectedPalette are re-raised because both getters branch
                // on this flag.
                OnPropertyChanged("ShowSidescan");
                OnPropertyChanged("PaletteCollection");
                OnPropertyChanged("SelectedPalette");
                // Track points are hidden while sidescan is shown and shown again when it is
                // turned off.
                ShowTrackPoints = !value;
            }
        }

        bool _has_sidescan;
        public bool HasSidescan
        {
            get { return _has_sidescan; }
            set
            {
                _has_sidescan = value;
                OnPropertyChanged("HasSidescan");
            }
        }

        bool _show_track_points;
        public bool ShowTrackPoints
        {
            get { return _show_track_points; }
            set
            {
                _show_track_points = value;
                OnPropertyChanged("ShowTrackPoints");
                track_point_display_vm.Visible = value;
                // Besides the visibility flag, the collection itself is added to or removed from
                // the layer set under the key used in the constructor.
                if (value)
                    _layers.Add(50, track_point_display_vm.visual_asset_collection_trackpoints);
                else _layers.Remove(track_point_display_vm.visual_asset_collection_trackpoints);
            }
        }

        public SidescanMosaicViewModel SidescanMosaicViewModel
        {
            get { return _sidescan_vm; }
        }

        PeriodicRefresh _periodic_refresh;
        public void SetPeriodicRefresh(bool display)
        {
            // Passing false removes and drops the current refresher. Passing true builds a new one
            // and adds it under order key 2500.
            if (!display && _periodic_refresh != null)
            {
                _layers.Remove(_periodic_refresh);
                _periodic_refresh = null;
            }
            else if(display)
            {
                _periodic_refresh = new PeriodicRefresh(this);
                _layers.Add(2500, _periodic_refresh);
            }
        }

        public bool ShowBottomType
        {
            get { return track_point_display_vm.ShowBottomType; }
            set
            {
                track_point_display_vm.ShowBottomType = value;
                OnPropertyChanged("ShowBottomType");
            }
        }

        public bool HasHardness { get { return Model.hardness_manager.HasHardness; } }

        bool _has_sonar;
        public bool HasSonar
        {
            get { return _has_sonar; }
            private set
            {
                _has_sonar = value;
                OnPropertyChanged("HasSonar");
            }
        }

        public ICommand TileMosaic
        {
            // A new RelayCommand is built on each read, and its CanExecute asks _can_tile_mosaic.
            get { return new RelayCommand((Action<object>)((c) => this._tile_mosaic()), (c) => this._can_tile_mosaic()); }
        }

        bool _can_tile_mosaic()
        {
            // Tiling needs sonar data and no tiling request already in progress.
            return HasSonar && !_is_creating_tiled_mosaic;
        }

        void _tile_mosaic()
        {
            _is_creating_tiled_mosaic = true;
            if (_tile_task == null)
                _tile_task = new WaitCallback(_tile);
            // Queues the static callback on the thread pool, so the work runs off the UI thread.
            ThreadPool.QueueUserWorkItem(_tile_task);
        }

        public bool SonarPaneExpanded
        {
            get
            {
                return _sonar_pane_expanded;
            }
            set
            {
                // Raises the notification only on an actual change.
                if (value != _sonar_pane_expanded)
                {
                    _sonar_pane_expanded = value;
                    OnPropertyChanged("SonarPaneExpanded");
                }
            }
        }

        bool _depth_calibration;
        /// <summary>
        /// On while the sonar pane calibrates the track's depths.
        /// </summary>
        public bool DepthCalibration
        {
            get { return _depth_calibration; }
            set
            {
                _depth_calibration = value;
                OnPropertyChanged("DepthCalibration");
            }
        }

        /// <summary>
        /// Takes the depths of the calibrated copies, which stand in the order of the track's
        /// points, and saves them.
        /// </summary>
        public void UpdateTrackPoints(List<DepthSample> points)
        {
            // Depths are copied by index, so points must not be longer than Model.Track_points. A
            // shorter list leaves the remaining track points unchanged.
            for (int i = 0; i < points.Count; i++)
                Model.Track_points[i].SetDepth(points[i].GetDepth());
            // The track's minimum and maximum are recomputed before saving so they match the new
            // depths.
            Model.UpdateTrackMinMaxValues();
            // Only the depths of the track points are written to the workspace database.
            new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).UpdateDepths(Model.Track_points);
        }

        /// <summary>
        /// Shows or hides the boat at the sonar's position on the track map.
        /// </summary>
        public void show_sonar_boat_position(bool show)
        {
            VisualProvider.ShowBoatPosition = show;
        }

        int _required_sonar_offset;
        /// <summary>
        /// The order of the point the sonar pane is asked to show.
        /// </summary>
        public int RequiredSonarOffset
        {
            get { return _required_sonar_offset; }
            set
            {
                _required_sonar_offset = value;
                OnPropertyChanged("RequiredSonarOffset");
            }
        }

        void m_Model_Modified(object sender, EventArgs e)
        {
            // The handler ignores its arguments and refreshes the four getters that depend on unit
            // settings or model times whenever the global modified event fires.
            OnPropertyChanged("DepthSuffix");
            OnPropertyChanged("KeelOffset");
            OnPropertyChanged("StartTime");
            OnPropertyChanged("EndTime");
        }

        public IEnumerable<TimeZoneInfo> TimeZones
        {
            get
            {
                // Lists every time zone the operating system knows, for the time zone picker.
                return TimeZoneInfo.GetSystemTimeZones();
            }
        }

        public TimeZoneInfo SelectedTimeZone
        {
            get { return Model.TimeZone; }
            set
            {
                // Runs the command directly rather than through UndoManager, so this change does
                // not enter the undo history.
                new ChangeTimeZone(Model, value).getExecute().Invoke();
            }
        }

        public object ToolTip
        {
            get
            {
                // Builds a new Image on each read from the track's visual image source.
                var im = new Image();
                im.Source = VisualAssetImageFactory.GetVisualImageSource(this.Model);
                return im;
            }
        }

        public NotifyingCollection<NamedRecord> TideStations
        {
            // Tide stations are read from the shared workspace asset table, keyed by the
            // TideStation type.
            get { return WorkspaceManager.Instance.WorkspaceAssets[typeof(TideStation)]; }
        }

        TideControlViewModel _tc_vm;
        public TideControlViewModel TideControlViewModel
        {
            get { return _tc_vm; }
            set
            {
                _tc_vm = value;
                OnPropertyChanged("TideControlViewModel");
            }
        }

        public TideStation SelectedTideStation
        {
            get { return Model.TideStation; }
            set
            {
                if (value != Model.TideStation)
                {
                    // The command is pushed before the tide range is rebuilt because the range
                    // reads Model.TideInfo, which the station change updates. As in the
                    // constructor, a missing start time gives no range.
                    UndoManager.Execute(new TideStationAssignment(Model, value));
                    TideControlViewModel.TideTimeRange = Model.StartTime == DateTimeOffset.MinValue ? null : Model.TideInfo == null ? null : new TideOffsetTimeRange(Model.TideInfo, Model.StartTime.AddHours(-1), Model.EndTime.AddHours(1));
                    OnPropertyChanged("SelectedTideStation");
                }
            }
        }

        public eTideInfoSource TideInfoSource
        {
            get { return Model.TideInfoSource; }
            set
            {
                // The command runs only on a real change, but the tide control is refreshed every
                // time. Model_PropertyChanged relies on this when it assigns the model's own value
                // to refresh the display without running a command.
                if (value != Model.TideInfoSource)
                {
                    new TideSourceBinding(Model, value).getExecute().Invoke();
                }
                TideControlViewModel.ShowUserControl = Model.TideInfoSource == eTideInfoSource.User;
                TideControlViewModel.TideTimeRange = Model.StartTime == DateTimeOffset.MinValue ? null : Model.TideInfo == null ? null : new TideOffsetTimeRange(Model.TideInfo, Model.StartTime.AddHours(-1), Model.EndTime.AddHours(1)); 
                OnPropertyChanged("TideInfoSource");
            }
        }

        public List<DepthSample> TrackPoints { get { return Model.Track_points; } }
        GPSDepthTrack _track;
        public GPSDepthTrack Model { get { return _track; } set { _track = value; } }

        public override string ImageSource
        {
            get { return "pack://application:,,,/Images/ship_icon.png"; }
        }

        public override string Name
        {
            get { return Model.Name; }
            set
            {
                // Goes through UndoManager so the rename can be undone; the new name reaches
                // bindings when the model raises "Name" and Model_PropertyChanged re-raises it.
                UndoManager.Execute(new RenameTrack(Model, value));
            }
        }

        public DateTime StartTime
        {
            get
            {
                // Model times are converted for display using the track's own time zone.
                return DepthUnitConverter.ToDisplayTime(Model.StartTime, Model.TimeZone);
            }
            set
            {
                // With the local display setting, the value is taken as a time in the track's zone
                // and converted to UTC; for example, 10:00 in a UTC+2 zone becomes 08:00. With any
                // other setting, the value is passed on unchanged.
                var t = SettingsStore.TimeDisplaySetting == eTimeDisplaySetting.Local ? TimeZoneInfo.ConvertTimeToUtc(value, Model.TimeZone) : value;
                var cmd = new ChangeStartTime(Model, t);
                cmd.getExecute().Invoke();
            }
        }

        public DateTime EndTime
        {
            get
            {
                return DepthUnitConverter.ToDisplayTime(Model.EndTime, Model.TimeZone);
            }
        }

        void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Maps model property names to the names this view model exposes. For example, the
            // model's KeelOffset_cm becomes KeelOffset.
            if (e.PropertyName == "Name")
            {
                OnPropertyChanged("Name");
            }
            else if (e.PropertyName == "StartTime")
            {
                // A start time change moves the whole tide window, which spans one hour on either
                // side of the track, and passes the new bounds to the tide control.
                TideControlViewModel.TideTimeRange = Model.TideInfo == null ? null : new TideOffsetTimeRange(Model.TideInfo, Model.StartTime.AddHours(-1), Model.EndTime.AddHours(1));
                TideControlViewModel.SetTrackStartEndTimes(Model.StartTime, Model.EndTime);
                OnPropertyChanged("StartTime");
                OnPropertyChanged("EndTime");
            }
            else if (e.PropertyName == "EndTime")
            {
                OnPropertyChanged("EndTime");
            }
            else if (e.PropertyName == "TideInfo")
            {
                OnPropertyChanged("StartTime");
                OnPropertyChanged("EndTime");
            }
            else if (e.PropertyName == "KeelOffset_cm")
            {
                OnPropertyChanged("KeelOffset");
            }
            else if (e.PropertyName == "TrackPointPalette")
            {
                OnPropertyChanged("TrackPointPalette");
            }
            else if (e.PropertyName == "TideInfoSource")
            {
                // Feeds the model's value back through the setter. Since it equals the model's
                // value, no command runs and only the tide control is refreshed.
                TideInfoSource = Model.TideInfoSource;
            }
            // Raised for every model change, including property names that have no branch above.
            OnPropertyChanged("Modified");
        }

        public int ConeAngle
        {
            get { return Model.ConeAngle; }
            set
            {
                // Applied directly, outside the undo history.
                new DepthTrackConeAngleEditor(Model, value).getExecute().Invoke();
            }
        }


        public double KeelOffset
        {
            // The keel offset is kept in whole centimetres and shown in the current depth unit.
            // The setter converts back and truncates, so a conversion result of 45.7 is stored as
            // 45.
            get { return DepthUnitConverter.FormatDepthValue(Model.KeelOffset_cm); }
            set
            {
                new KeelOffsetUpdate(Model, (int)DepthUnitConverter.ToCentimetres(value)).getExecute().Invoke();
            }
        }

        public LorroZo.UserControls.GeoPlotterVisualProvider VisualProvider
        {
            get
            {
                return _visual_provider;
            }
            set
            {
                _visual_provider = value;
                OnPropertyChanged("VisualProvider");
            }
        }

        public string DepthSuffix
        {
            get { return DepthUnitConverter.GetDepthSuffix(); }
        }

        internal static bool EnsureSourceFilesExist(GPSDepthTrack m)
        {
            // When the original file is missing, the user is asked to relocate it, and only the
            // dialog's confirm result leads to the file chooser.
            if (!File.Exists(m.OriginalFilename))
            {
                MessageDialogViewModel ddvm = new MessageDialogViewModel() { Message = string.Format("The original filename {0} cannot be found. Do you want to locate it?", m.OriginalFilename), Header = "Unable to Locate File", ShowCancelButton = true, CloseButtonText = "Relocate" };
                var d = new DialogWindow() { WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = Application.Current.MainWindow, DataContext = ddvm };
                var result = d.ShowDialog();
                // A false or null dialog result falls through to the final return false.
                if (result.HasValue && result.Value)
                {
                    return ChooseReplacementFile(m, m.OriginalFilename);
                }
            }
            else
            {
                // When the original file exists, the per-segment filenames are checked. If any is
                // missing, all of them are rewritten from the original's location and then checked
                // again.
                bool has_bad_entries = false;
                foreach (string str in m.Filenames.Values)
                {
                    if (!File.Exists(str))
                    {
                        has_bad_entries = true;
                        break;
                    }
                }
                if (has_bad_entries)
                _relocate_singles(m, m.OriginalFilename);
                foreach (string str in m.Filenames.Values)
                {
                    if (!File.Exists(str))
                    {
                        // The method fails if any filename is still missing after relocation.
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        internal static bool ChooseReplacementFile(GPSDepthTrack m, string orig_name)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog();
            // The extension from Path.GetExtension already has its dot, so the filter text is
            // built from it without the dot.
            openFileDialog1.Filter = string.Format("{0} (*.{0}) | *.{0}", Path.GetExtension(orig_name).TrimStart('.'));
            openFileDialog1.FilterIndex = 1;
            openFileDialog1.RestoreDirectory = true;
            openFileDialog1.Multiselect = false;
            // The chooser is pre-filled with the original file's name, and the filter is limited
            // to its extension.
            openFileDialog1.FileName = Path.GetFileName(orig_name);
            if (openFileDialog1.ShowDialog() == true)
            {
                var fileinfo = new FileInfo(openFileDialog1.FileName);
                long size = fileinfo.Length;
                // A file is accepted only if its length equals the recorded FileSize. On a
                // mismatch, a message is shown, false is returned and the model is left unchanged.
                if (m.FileSize == size)
                {
                    // OriginalFilename is set before _relocate_singles, which persists the
                    // filename map, and before the command that records the new source file.
                    m.OriginalFilename = openFileDialog1.FileName;
                    _relocate_singles(m, openFileDialog1.FileName);
                    new ChangeSourceFile(m, openFileDialog1.FileName).getExecute().Invoke();
                    return true;
                }
                else MessageBoxHelper.ShowMessage("File size is incorrect", "File size is incorrect", "OK", null, false);
            }
            return false;
        }

        static void _relocate_singles(GPSDepthTrack m, string filename)
        {
            // The extension is lowercased so that, for example, ".RD48" is matched as well.
            var ext = Path.GetExtension(filename).ToLower();
            if (ext == ".rd48" || ext == ".rd16")
            {
                // The keys are copied first because assigning through the indexer while
                // enumerating Keys can invalidate the enumerator and throw.
                var list = new List<int>(m.Filenames.Keys);
                foreach (int i in list)
                {
                    // These single-file formats point every segment key at the one chosen file.
                    m.Filenames[i] = filename;
                }
                
            }
            else if (ext == ".sl2")
            {
                // Each entry keeps its own file name but is moved to the chosen file's folder; for
                // example, C:\old\a.sl2 with a chosen D:\new\b.sl2 becomes D:\new\a.sl2. The new
                // paths are gathered in a separate dictionary first for the same enumeration
                // reason.
                var path = Path.GetDirectoryName(filename);
                Dictionary<int, string> dict = new Dictionary<int, string>();
                foreach (int i in m.Filenames.Keys)
                {
                    var file = Path.GetFileName(m.Filenames[i]);
                    dict[i] = Path.Combine(path, file);
                }
                foreach (KeyValuePair<int, string> kvp in dict)
                {
                    m.Filenames[kvp.Key] = kvp.Value;
                }
            }
            // Runs for every extension. Each sonar index entry takes its file name from the map by
            // key, so every key in SonarIndexEntries must exist in Filenames or the indexer
            // throws.
            foreach (KeyValuePair<int, List<SonarFileIndexEntry>> kvp in m.SonarIndexEntries)
            {
                foreach(SonarFileIndexEntry e in kvp.Value)
                {
                    e.file_name = m.Filenames[kvp.Key];
                }
            }
            // Persists the rewritten filenames to the workspace database.
            new GPSDepthTrackSerializer(WorkspaceManager.Instance.DB).InsertFilenames(m);
        }

        public IEnumerable<object> ProvideMenuItems()
        {
            // The menu is built in this order: track point items, then a separator only if there
            // were any, then colour and export, then a separator and the map's items, then a
            // separator and this track's undo items, and finally waypoint undo items.
            List<object> items = new List<object>();

            items.AddRange(track_point_display_vm.GetContextMenuItems());
            if (items.Count > 0)
                items.Add(new Separator());
            items.Add(new MenuItem()
            {
                Header = "Change colour",
                Command = new RelayCommand((tp) =>
                    {
                        ModelFieldEditor.ShowColourPicker(Model, null);
                    }),
                Icon = new Image() { Source = new BitmapImage(new Uri("pack://application:,,,/Images/paintbrush.png")), Height = 16, Width = 16 }
            });
            items.Add(new MenuItem()
            {
                Header = "Export to Survey/Gridview",
                Command = new RelayCommand((tp) =>
                {
                    var models = new List<NamedRecord>();
                    models.Add(Model);
                    WorkspaceManager.Instance.ExportToSurvey(models, true);
                }),
                Icon = new Image() { Source = new BitmapImage(new Uri("pack://application:,,,/Images/Table_2432x32.png")), Height = 16, Width = 16 }
            });
            items.Add(new Separator());
            foreach (object g in VisualProvider.ProvideMenuItems())
                items.Add(g);
            items.Add(new Separator());
            foreach (object g in UndoManager.CreateMenuItems())
                items.Add(g);
            // Waypoint undo history comes from a static method and is kept apart from this track's
            // UndoManager. Its items appear only when there is something to undo or redo.
            if (WaypointLayerViewModel.GetUndoManager().CanRedo() || WaypointLayerViewModel.GetUndoManager().CanUndo())
            {
                items.Add(new Separator());
                foreach (object o in WaypointLayerViewModel.GetUndoManager().CreateMenuItems())
                    items.Add(o);
            }
            return items;
        }

        public double TiltDegrees
        {
            get
            {
                return this.Model.TiltDegrees;
            }
            set
            {
                // The tilt value is stored on the model at once; it takes effect only when the
                // ApplyTilt command calls Model.ApplyTilt.
                this.Model.TiltDegrees = value;
                this.OnPropertyChanged("TiltDegrees");
            }
        }

        public ICommand ApplyTilt
        {
            get
            {
                return new RelayCommand((c) => this._apply_tilt());
            }
        }

        void _apply_tilt()
        {
            this.Model.ApplyTilt();
        }

        public BottomHardnessLayers track_hardness_manager_view_model { get { return _hardness_vm; } }

        bool _can_play()
        {
            // A track that is currently being logged live cannot be played back.
            if (WorkspaceManager.Instance.LiveTrack != null && WorkspaceManager.Instance.LiveTrack.Track == Model)
                return false;
            // Playback is allowed when no player exists yet or the existing one is not running.
            return _play_method == null || !_play_method.IsRunning();
        }
        public ICommand Play
        {
            get
            {
                return new RelayCommand((c) => this._play(), (c) => this._can_play());
            }

        }
        public ICommand Stop
        {
            get
            {
                // Stop is enabled only while the player is running.
                return new RelayCommand((c) => this._stop(), (c) => this.track_playing);
            }
        }

        public ICommand Reset
        {
            get
            {
                return new RelayCommand((c) => this._reset());
            }
        }

        void _stop()
        {
            // Stop only pauses. Since _play reuses the same player, a later Play continues from
            // that state.
            if (_play_method != null)
                _play_method.Pause();
        }

        void _reset()
        {
            if (_play_method != null)
            {
                _play_method.Reset();
            }
        }

        public int Speed
        {
            get { return _speed; }
            set
            {
                _speed = value;
                if (_play_method != null)
                    _play_method.Speed = _speed;
                OnPropertyChanged("Speed");
            }
        }

        public bool track_playing
        {
            get { return _play_method != null && this._play_method.IsRunning(); }
        }

        void _play()
        {
            // The player is created once, with the speed at that moment, and reused afterwards.
            // Later speed changes reach it through the Speed setter.
            if (_play_method == null)
                this._play_method = new GpsTrackPlayer(this.Model, Speed);
            // The player is announced as both depth and position provider on every play, before
            // playback starts.
            ApplicationEvents.RaiseDepthProviderConnected(_play_method);
            ApplicationEvents.RaisePositionProviderConnected(_play_method);
            _play_method.Play();
        }

        public bool IsLiveTrack
        {
            get
            {
                if (WorkspaceManager.Instance.LiveTrack != null && Model == WorkspaceManager.Instance.LiveTrack.Track)
                    return true;
                return false;
            }
        }
        public string UpdateFrequencyString
        {
            get { return string.Format("Time between saves: {0}", UpdateFrequency); }
        }
        public int UpdateFrequency
        {
            get
            {
                // A track that is not the live track reports 0.
                if (IsLiveTrack)
                    return WorkspaceManager.Instance.LiveTrack.UpdateFrequency;
                return 0;
            }
            set
            {
                // The value is stored only for the live track, but both notifications are raised
                // either way.
                if (this.IsLiveTrack)
                    WorkspaceManager.Instance.LiveTrack.UpdateFrequency = value;
                OnPropertyChanged("UpdateFrequency");
                OnPropertyChanged("UpdateFrequencyString");
            }
        }

        public ICommand StopLogging
        {
            get { return new RelayCommand((s) => this._stop_logging()); }
        }

        void _stop_logging()
        {
            if (this.IsLiveTrack)
            {
                // Detaching ends logging for the live track; the call does nothing when this track
                // is not live.
                WorkspaceManager.Instance.LiveTrack.Detach();
            }
        }
        #endregion
        public override string serialize_state()
        {
            // The state is serialised to an XML string through GPSDepthTrackStateSerializer.
            XmlSerializer s = new XmlSerializer(typeof(GPSDepthTrackStateSerializer));
            StringWriter sw = new StringWriter();
            // The palette is saved by its identifier. The extent and the pane and bottom type
            // flags are saved, but RestoreViewState does not apply them.
            var state = new GPSDepthTrackStateSerializer { extent = this.VisualProvider.Extent, show_bottom_hardness = this.ShowBottomType, show_sonar = this.SonarPaneExpanded, selected_palette = this.track_point_display_vm.TrackPointPalette.UniqueIdentifier };
            // Sonar viewer state is added only when sonar was set up in the constructor.
            if (HasSonar)
                state.sonar_state = this.SonarViewerViewModel.SaveState();
            //not serialising sidescan state since sidescan vm state only relates to display
            s.Serialize(sw, state);
            return sw.ToString();
        }
        public void RestoreViewState(string serializedstate)
        {
            XmlSerializer s = new XmlSerializer(typeof(GPSDepthTrackStateSerializer));
            StringReader sw = new StringReader(serializedstate);
            // The reader prohibits DTDs and has no resolver, so it does not process DTDs or fetch
            // external resources.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            // A null result skips all restoring.
            var state = s.Deserialize(XmlReader.Create(sw, settings)) as GPSDepthTrackStateSerializer;
            if (state != null)
            {
                // The saved palette identifier is looked up together with the default track
                // palette's identifier.
                track_point_display_vm.TrackPointPalette = PaletteFactory.FindPalette(state.selected_palette, PaletteFactory.DefaultTrackPalette.UniqueIdentifier);
                if (HasSonar && state.sonar_state != null)
                {
                    // Any exception from restoring sonar state is swallowed, so the palette
                    // already restored above stays and the view opens anyway.
                    try
                    {
                        SonarViewerViewModel.SetSerializedData(state.sonar_state);
                    }
                    catch (Exception)
                    {
                        //ignore
                    }
                }
            }
        }

        /// <summary>
        /// Matches the WaitCallback signature so it can be queued. QueueUserWorkItem with only a
        /// callback passes null as the argument, and being static it has no instance to act on.
        /// </summary>
        static void _tile(object o)
        {
        }
    }
}
