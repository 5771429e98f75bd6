/*
 * Backs the application settings window. The constructor copies each stored setting from
 * SettingsStore and AppState into a bindable property, and the window edits those copies.
 * ApplyChanges writes them back in one pass, raises the settings-changed notification, then saves
 * palettes, sonar channel defaults, the map source and the hardware-acceleration flag. Sub view
 * models (palette manager, sensor settings, equipment profiles, channel defaults) are created on
 * first access and kept for the life of this object, so child dialogs opened from here share them.
 * Other commands open modal windows or file dialogs that check a chosen path before storing it, or
 * copy the per-user configuration file out or in.
 */
using Views;
using LorroZo;
using LorroZo.FileHandling.Lowrance;
using LorroZo.MapTiles;
using LorroZo.Models.ProjectLayers;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using eDistanceUnitsSetting = LorroZo.Core.Geo.Display.eDistanceUnitsSetting;
using eGPSDisplaySetting = LorroZo.Core.Geo.Display.eGPSDisplaySetting;

public sealed class AppSettingsViewModel : ViewModelBase
{
    /// <summary>
    /// Cache behind the lookup property; stays null until lookup is first read, then holds the four
    /// channel entries for the life of this object.
    /// </summary>
    Dictionary<SonarChannel2, ChannelDefaults> _channelDefaultsLookup;

    public AppSettingsViewModel()
    {
        TimeDisplaySetting = SettingsStore.TimeDisplaySetting;
        GPSDisplaySetting = SettingsStore.GPSDisplaySetting;
        DistanceUnitsSetting = SettingsStore.DistanceUnitsSetting;
        DepthUnitsSetting = SettingsStore.DepthUnitsSetting;
        // Temperature units are read through GetPositionFormat and written back through
        // SetPositionFormat in ApplyChanges, so the value round-trips through the same store pair;
        // speed units do the same through the heading format pair.
        TemperatureUnitsSetting = SettingsStore.GetPositionFormat();
        SpeedUnitsSetting = SettingsStore.GetHeadingFormat();
        HelpfileLocation = SettingsStore.HelpfileLocation;
        UseHardwareAcceleration = SettingsStore.GetRequestFlag();

        // The stored id is resolved against the zones on this machine; an empty id or one that
        // throws TimeZoneNotFoundException leaves selectedInfo null, and the local zone is used
        // instead, so SelectedTimeZone is not null after construction.
        TimeZoneInfo selectedInfo = null;
        var stringInfo = SettingsStore.GetTimeZoneId();
        if (!string.IsNullOrEmpty(stringInfo))
        {
            try
            {
                selectedInfo = TimeZoneInfo.FindSystemTimeZoneById(stringInfo);
            }
            catch (TimeZoneNotFoundException)
            {
            }
        }
        if (selectedInfo == null)
        {
            SelectedTimeZone = TimeZoneInfo.Local;
        }
        else
        {
            SelectedTimeZone = selectedInfo;
        }

        ShowBackgroundMap = SettingsStore.ShowBackgroundMap;
        WXTideLocation = AppState.GetWXTideLocation();
        IMCLocation = AppState.GetIMCLocation();
        AT5Compatibility = SettingsStore.GetLowranceColor();
        // Created eagerly here, unlike the other sub view models, and the setter is private, so
        // this instance stays the only one.
        TideStationSettingsViewModel = new TideStationsViewModel();
        // A plain enum cast by underlying value; ApplyChanges casts back to Views.RasterFormat, so
        // the two enums must keep matching numeric values.
        PolyLineColourScheme = (MapLayer.eVectorColourScheme)AppState.PolyLineColourScheme;
        PolygonColourScheme = (MapLayer.eVectorColourScheme)AppState.PolygonColourScheme;
        // Runs last so MapSources is filled and a selection made before the window binds; it can
        // also set the registry default straight away (see LoadMapSources).
        LoadMapSources();
    }
    /// <summary>
    /// Built once on first read: each channel gets a label, the session's current defaults for that
    /// channel, its palette and a flag that is true only for side scan. Only these four keys exist;
    /// any other SonarChannel2 value throws KeyNotFoundException.
    /// </summary>
    Dictionary<SonarChannel2, ChannelDefaults> lookup =>
        _channelDefaultsLookup ?? (_channelDefaultsLookup =
            new Dictionary<SonarChannel2, ChannelDefaults>
            {
                {
                    SonarChannel2.PrimarySonarChannel,
                    new ChannelDefaults
                    (StringTable.Lookup(303896958),
                        AppState.GetSessionSonarSettings().DefaultsForChannel(LorroZo.Core.eSonarChannel.Primary),
                        PaletteFactory.GetPrimarySonarPalette(), false)
                },
                {
                    SonarChannel2.SecondarySonarChannel,
                    new ChannelDefaults
                    (StringTable.Lookup(303896840),
                        AppState.GetSessionSonarSettings().DefaultsForChannel(LorroZo.Core.eSonarChannel.Secondary),
                        PaletteFactory.GetSecondarySonarPalette(), false)
                },
                {
                    SonarChannel2.DownScanChannel,
                    new ChannelDefaults
                    (StringTable.Lookup(303847286),
                        AppState.GetSessionSonarSettings().DefaultsForChannel(LorroZo.Core.eSonarChannel.Downscan),
                        PaletteFactory.GetDownscanPalette(), false)
                },
                {
                    SonarChannel2.SideScanChannel,
                    new ChannelDefaults
                    (
                        StringTable.Lookup(303847174),
                        AppState.GetSessionSonarSettings().DefaultsForChannel(LorroZo.Core.eSonarChannel.SidescanBoth),
                        PaletteFactory.GetSidescanPalette(), true)
                },
            });

    /// <summary>
    /// Returns an empty string when the selector or its selected palette is null, so the stored
    /// default then holds an empty id rather than failing.
    /// </summary>
    static string PaletteId(PaletteSelector selection)
    {
        return selection?.SelectedPalette == null ? string.Empty : selection.SelectedPalette.UniqueIdentifier;
    }

    /// <summary>
    /// Same rule as PaletteId, for a channel entry; the channel must be one of the four keys in
    /// lookup.
    /// </summary>
    string ChannelPaletteId(SonarChannel2 channel)
    {
        var selected = lookup[channel].SelectedPalette;
        return selected == null ? string.Empty : selected.UniqueIdentifier;
    }

    void SaveDefaultPalettes()
    {
        // Reading the three selector properties creates them if the window never touched them, so
        // a default is always read from a real selector.
        SettingsStore.SetDefaultPalettes(new DefaultPalettes
        {
            DefaultPalette = PaletteId(DefaultMapPalette),
            DefaultTrackPalette = PaletteId(DefaultTrackPalette),
            DefaultHardnessPalette = PaletteId(DefaultHardnessPalette),
            DefaultPrimarySonarPalette = ChannelPaletteId(SonarChannel2.PrimarySonarChannel),
            DefaultSecondarySonarPalette = ChannelPaletteId(SonarChannel2.SecondarySonarChannel),
            DefaultSSSonarPalette = ChannelPaletteId(SonarChannel2.SideScanChannel),
            DefaultDSSonarPalette = ChannelPaletteId(SonarChannel2.DownScanChannel)
        });
    }

    /// <summary>
    /// Stores the sonar viewer defaults of the four channels as the window edited them (each
    /// ChannelDefaults edits its own copy).
    /// </summary>
    void SaveChannelDefaults()
    {
        // A fresh object filled with all four channels, so the stored viewer defaults are replaced
        // as a whole rather than merged.
        var defaults = new SonarViewerDefaults();
        defaults.SetDefaultsForChannel(LorroZo.Core.eSonarChannel.Primary, PrimaryChannelDefaults.GetDefaults());
        defaults.SetDefaultsForChannel(LorroZo.Core.eSonarChannel.Secondary, SecondaryChannelDefaults.GetDefaults());
        defaults.SetDefaultsForChannel(LorroZo.Core.eSonarChannel.Downscan, DownscanChannelDefaults.GetDefaults());
        // Side scan is stored under SidescanBoth, the same key lookup read it from, so a later
        // session reads back what was saved here.
        defaults.SetDefaultsForChannel(LorroZo.Core.eSonarChannel.SidescanBoth, SidescanChannelDefaults.GetDefaults());
        SettingsStore.SetSonarViewerDefaults(defaults);
    }

    /// <summary>
    /// All four go through the cached dictionary, so repeated reads return the same instance and
    /// edits bound to it are kept until SaveChannelDefaults reads them.
    /// </summary>
    public ChannelDefaults PrimaryChannelDefaults => lookup[SonarChannel2.PrimarySonarChannel];
    public ChannelDefaults SecondaryChannelDefaults => lookup[SonarChannel2.SecondarySonarChannel];
    public ChannelDefaults DownscanChannelDefaults => lookup[SonarChannel2.DownScanChannel];
    public ChannelDefaults SidescanChannelDefaults => lookup[SonarChannel2.SideScanChannel];

    PaletteSelector _defaultMapPalette;
    /// <summary>
    /// Each selector is built once, with the Both colour scheme and its own starting palette;
    /// SaveDefaultPalettes later reads the selected palette's id.
    /// </summary>
    public PaletteSelector DefaultMapPalette => _defaultMapPalette ??
                                                (_defaultMapPalette =
                                                    new PaletteSelector(
                                                        MapLayer.eVectorColourScheme.Both,
                                                        PaletteFactory.DefaultPalette(), false));

    PaletteSelector _defaultTrackPalette;
    public PaletteSelector DefaultTrackPalette => _defaultTrackPalette ??
                                                  (_defaultTrackPalette =
                                                      new PaletteSelector(
                                                          MapLayer.eVectorColourScheme.Both,
                                                          PaletteFactory.DefaultTrackPalette,
                                                          false));

    PaletteSelector _defaultHardnessPalette;
    public PaletteSelector DefaultHardnessPalette => _defaultHardnessPalette ??
                                                     (_defaultHardnessPalette =
                                                         new PaletteSelector(
                                                             MapLayer.eVectorColourScheme.Both,
                                                             PaletteFactory
                                                                 .Get_HardnessPalette(), false));

    /// <summary>
    /// Returns the shared instance from GetInstance rather than one owned by this view model.
    /// </summary>
    public HeadingPanel LiveDataViewModel => HeadingPanel.GetInstance();

    /// <summary>
    /// Shows the live data configuration dialog modally, centred on the main window, with a newly
    /// created sensor settings view model as its data context.
    /// </summary>
    void DisplayNewLiveDataConfig()
    {
        SensorSettingsViewModel LiveDataConfigViewModel =
            new SensorSettingsViewModel();
        LiveDataConfigWindow w = new LiveDataConfigWindow();
        w.DataContext = LiveDataConfigViewModel;
        w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        w.Owner = Application.Current.MainWindow;
        w.ShowDialog();
    }

    /// <summary>
    /// Each read of a command property builds a new RelayCommand wrapping the same action.
    /// </summary>
    public ICommand ConfigureLiveData => new RelayCommand(a => DisplayNewLiveDataConfig());

    PaletteManager _paletteEditorViewModel;
    public PaletteManager PaletteEditorViewModel =>
        _paletteEditorViewModel ?? (_paletteEditorViewModel = new PaletteManager());

    /// <summary>
    /// Cached so ApplyChanges can ask the same instance whether anything changed before saving.
    /// </summary>
    public SensorSettingsViewModel LiveDataConfigViewModel => _liveDataConfigViewModel ??
                                                              (_liveDataConfigViewModel =
                                                                  new SensorSettingsViewModel());

    string _helpfileLocation;
    public string HelpfileLocation
    {
        get { return _helpfileLocation; }
        set { _helpfileLocation = value; OnPropertyChanged("HelpfileLocation"); }
    }

    public ICommand ClearHelpfileLocation => new RelayCommand(a => HelpfileLocation = string.Empty);
    public ICommand BrowseHelpfileLocation => new RelayCommand(a => BrowseForHelpFile());

    /// <summary>
    /// The path is accepted only when the dialog returns true, the extension matches the looked-up
    /// one ignoring case, and the file exists; any other outcome leaves HelpfileLocation unchanged.
    /// </summary>
    void BrowseForHelpFile()
    {
        bool ok = true;
        OpenFileDialog openFileDialog = new OpenFileDialog();
        //Default to the previously chosen location, or the current application location if there was none
        if (!string.IsNullOrEmpty(HelpfileLocation))
            openFileDialog.InitialDirectory = Path.GetDirectoryName(HelpfileLocation);
        else
            openFileDialog.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
        openFileDialog.Filter = StringTable.Lookup(303847190);
        openFileDialog.FilterIndex = 1;
        openFileDialog.RestoreDirectory = true;
        openFileDialog.Multiselect = false;
        openFileDialog.CheckFileExists = true;
        // ShowDialog returns bool?, so a null or false result both fail the comparison with true.
        if ((openFileDialog.ShowDialog() == ok) && (string.Equals(Path.GetExtension(openFileDialog.FileName), StringTable.Lookup(303847225), StringComparison.CurrentCultureIgnoreCase)))
        {
            if (File.Exists(openFileDialog.FileName))
            {
                HelpfileLocation = openFileDialog.FileName;
            }
        }
    }

    /// <summary>
    /// Neither colour scheme setter raises a change notification, so a value set from code does not
    /// refresh bindings.
    /// </summary>
    MapLayer.eVectorColourScheme _polyLineColourScheme;
    public MapLayer.eVectorColourScheme PolyLineColourScheme
    {
        get { return _polyLineColourScheme; }
        set { _polyLineColourScheme = value; }
    }

    MapLayer.eVectorColourScheme _polygonColourScheme;
    public MapLayer.eVectorColourScheme PolygonColourScheme
    {
        get { return _polygonColourScheme; }
        set { _polygonColourScheme = value; }
    }

    TideStationsViewModel _tideStationSettingsViewModel;

    public TideStationsViewModel TideStationSettingsViewModel
    {
        get { return _tideStationSettingsViewModel; }
        private set { _tideStationSettingsViewModel = value; }
    }

    public ICommand ManageMapSourcesCommand => new RelayCommand(a => ManageMapSources());

    /// <summary>
    /// After the dialog closes, LoadMapSources rebuilds the list so sources added or removed there
    /// appear, and the registry default is reselected.
    /// </summary>
    void ManageMapSources()
    {
        MapSourcesViewModel viewModel = new MapSourcesViewModel();
        var w = new MapSourcesWindow();
        w.Owner = Application.Current.MainWindow;
        w.DataContext = viewModel;
        w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        w.ShowDialog();
        LoadMapSources();
    }

    /// <summary>
    /// Clears and rebuilds MapSources with one layer per registry source, in registry order;
    /// selection and ApplyMapSource run only when the registry has a default.
    /// </summary>
    public void LoadMapSources()
    {
        MapSources.Clear();
        foreach (BruTileMapTileSource source in MapSourceRegistry.GetInstance().MapSources)
        {
            MapSources.Add(new MapTileSourceLayer(source));
        }
        if (MapSourceRegistry.GetInstance().DefaultMapSource != null)
        {
            // Matched by cache id rather than by reference, because each entry wraps the registry
            // source in a new MapTileSourceLayer.
            SelectedMapSource = MapSources.FirstOrDefault(a =>
                a.BruTileMapTileSource.GetCacheId() == MapSourceRegistry.GetInstance().DefaultMapSource.GetCacheId());

            // With no match the first source is selected, and ApplyMapSource then makes it the
            // registry default; on an empty list First throws InvalidOperationException.
            if (SelectedMapSource == null)
                SelectedMapSource = MapSources.First();

            ApplyMapSource();
        }
    }

    NotifyingCollection<MapTileSourceLayer> _mapSources;
    MapTileSourceLayer _selectedMapSource;
    SensorSettingsViewModel _liveDataConfigViewModel;

    public NotifyingCollection<MapTileSourceLayer> MapSources => _mapSources ?? (_mapSources = new NotifyingCollection<MapTileSourceLayer>());

    public MapTileSourceLayer SelectedMapSource
    {
        get { return _selectedMapSource; }
        set
        {
            _selectedMapSource = value;
            OnPropertyChanged("SelectedMapSource");
        }
    }

    /// <summary>
    /// Does nothing with no selection; otherwise the registry is updated only when the selected
    /// source is a different object from the current default.
    /// </summary>
    public void ApplyMapSource()
    {
        if (SelectedMapSource != null)
        {
            if (SelectedMapSource.BruTileMapTileSource != MapSourceRegistry.GetInstance().DefaultMapSource)
            {
                MapSourceRegistry.GetInstance().SetDefaultMapSource(SelectedMapSource.BruTileMapTileSource);
            }
        }
    }

    public EquipmentProfilesViewModel EquipmentProfileListboxViewModel
    {
        get { return _equipmentProfileListboxViewModel ?? (_equipmentProfileListboxViewModel = new EquipmentProfilesViewModel()); }
    }

    public ICommand EditEquipmentProfilesCommand => new RelayCommand(a => LaunchEquipmentProfileConfig());

    /// <summary>
    /// Binds the dialog to the cached profiles view model, the same list DefaultEquipmentProfile
    /// searches, so profiles edited there are found afterwards.
    /// </summary>
    void LaunchEquipmentProfileConfig()
    {
        EquipmentProfilesWindow w = new EquipmentProfilesWindow();
        w.DataContext = EquipmentProfileListboxViewModel;
        w.Owner = Application.Current.MainWindow;
        w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        w.ShowDialog();
    }

    /// <summary>
    /// No change notification; the stored flag is compared and written only in ApplyChanges.
    /// </summary>
    public bool UseHardwareAcceleration
    {
        get { return _useHardwareAcceleration; }
        set { _useHardwareAcceleration = value; }
    }

    protected override void ApplyChanges()
    {
        // If live data changes exist and fail to apply, the method returns before anything else is
        // saved and before base.ApplyChanges, so the window keeps all its edits.
        if (LiveDataConfigViewModel.HasChanges() && !LiveDataConfigViewModel.TryApplySettings())
        {
            return;
        }
        // Built before RaiseSettingChanged, which receives these results.
        var paletteEditorResults = PaletteEditorViewModel.BuildPaletteChanges();
        // With no default profile selected, null is passed on to AppState.
        AppState.SetDefaultProfile(DefaultEquipmentProfile?.EquipmentProfile);
        SettingsStore.TimeDisplaySetting = TimeDisplaySetting;
        SettingsStore.GPSDisplaySetting = GPSDisplaySetting;
        SettingsStore.DistanceUnitsSetting = DistanceUnitsSetting;
        // Depth units are written only when they differ, so depthUnitsChanged is true only on a
        // real change; e.g. stored Metric and selected Metric leaves it false.
        bool depthUnitsChanged = false;
        if (SettingsStore.DepthUnitsSetting != DepthUnitsSetting)
        {
            SettingsStore.DepthUnitsSetting = DepthUnitsSetting;
            depthUnitsChanged = true;
        }
        SettingsStore.SetPositionFormat(TemperatureUnitsSetting);
        SettingsStore.SetHeadingFormat(SpeedUnitsSetting);
        // A null zone leaves the stored id as it was.
        if (SelectedTimeZone != null)
        {
            SettingsStore.SetTimeZoneId(SelectedTimeZone.Id);
        }
        SettingsStore.ShowBackgroundMap = ShowBackgroundMap;
        AppState.SetWXTideLocation(WXTideLocation);
        AppState.SetIMCLocation(IMCLocation);
        SettingsStore.SetLowranceColor(AT5Compatibility);
        // Raised before the default palettes, channel defaults and custom palettes below are
        // saved, so listeners run while those are still unsaved.
        SettingsStore.RaiseSettingChanged(depthUnitsChanged, paletteEditorResults);
        SaveDefaultPalettes();
        SaveChannelDefaults();
        PaletteFactory.PersistCustomPalettes();
        SettingsStore.HelpfileLocation = HelpfileLocation;
        AppState.PolyLineColourScheme = (Views.RasterFormat)PolyLineColourScheme;
        AppState.PolygonColourScheme = (Views.RasterFormat)PolygonColourScheme;
        ApplyMapSource();
        // Compared with the stored flag before it is overwritten: e.g. stored false and chosen
        // true shows the restart notice, then stores true; an unchanged choice shows nothing and
        // writes nothing.
        if (UseHardwareAcceleration != SettingsStore.GetRequestFlag())
        {
            MessageDialog restartReqdWindow = new MessageDialog();
            restartReqdWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            MessageDialogViewModel dc = new MessageDialogViewModel();
            dc.Title = StringTable.Lookup(303942909);
            dc.Header = StringTable.Lookup(303942909);
            dc.Message = StringTable.Lookup(303847220);
            dc.CloseButtonText = StringTable.Lookup(303870046);
            dc.ShowCancelButton = false;
            dc.ShowErrorTools = false;
            restartReqdWindow.DataContext = dc;
            restartReqdWindow.ShowDialog();
            SettingsStore.SetRequestFlag(UseHardwareAcceleration);
        }
        // Called last, only after every setting above has been written.
        base.ApplyChanges();
    }

    string _backgroundMapPath;
    public string BackgroundMapPath
    {
        get { return _backgroundMapPath; }
        set { _backgroundMapPath = value; OnPropertyChanged("BackgroundMapPath"); }
    }

    /// <summary>
    /// The editor shares the cached PaletteEditorViewModel, so its edits are what
    /// BuildPaletteChanges collects in ApplyChanges.
    /// </summary>
    public ICommand EditPalettes => new RelayCommand(a =>
    {
        var wnd = new PaletteEditorWindow();
        wnd.DataContext = PaletteEditorViewModel;
        wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        wnd.Owner = Application.Current.MainWindow;
        wnd.ShowDialog();
    });

    bool _showBackgroundMap;
    public bool ShowBackgroundMap
    {
        get { return _showBackgroundMap; }
        set
        {
            _showBackgroundMap = value;
            OnPropertyChanged("ShowBackgroundMap");
        }
    }

    /// <summary>
    /// Each preset sets only distance, depth, temperature and speed units; nothing is stored until
    /// ApplyChanges.
    /// </summary>
    public ICommand EnglishSettings => new RelayCommand(a =>
    {
        DistanceUnitsSetting = eDistanceUnitsSetting.English;
        DepthUnitsSetting = eDepthUnitsSetting.English;
        TemperatureUnitsSetting = TemperatureUnit.Farenheit;
        SpeedUnitsSetting = SpeedUnit.Knots;
    });

    public ICommand MetricSettings => new RelayCommand(a =>
    {
        DistanceUnitsSetting = eDistanceUnitsSetting.Metric;
        DepthUnitsSetting = eDepthUnitsSetting.Metric;
        TemperatureUnitsSetting = TemperatureUnit.Centigrade;
        SpeedUnitsSetting = SpeedUnit.KMPH;
    });
    eTimeDisplaySetting _timeDisplaySettingField;

    public eTimeDisplaySetting TimeDisplaySetting
    {
        get
        {
            return _timeDisplaySettingField;
        }
        set
        {
            _timeDisplaySettingField = value;
            OnPropertyChanged("TimeDisplaySetting");
        }
    }
    eGPSDisplaySetting _gPSDisplaySettingField;

    public eGPSDisplaySetting GPSDisplaySetting
    {
        get
        {
            return _gPSDisplaySettingField;
        }
        set
        {
            _gPSDisplaySettingField = value;
            OnPropertyChanged("GPSDisplaySetting");
        }
    }
    eDistanceUnitsSetting _distanceUnitsSettingField;

    public eDistanceUnitsSetting DistanceUnitsSetting
    {
        get
        {
            return _distanceUnitsSettingField;
        }
        set
        {
            _distanceUnitsSettingField = value;
            OnPropertyChanged("DistanceUnitsSetting");
        }
    }
    eDepthUnitsSetting _depthUnitsSettingField;

    public eDepthUnitsSetting DepthUnitsSetting
    {
        get
        {
            return _depthUnitsSettingField;
        }
        set
        {
            _depthUnitsSettingField = value;
            OnPropertyChanged("DepthUnitsSetting");
        }
    }
    TemperatureUnit _temperatureUnitsSettingField;

    public TemperatureUnit TemperatureUnitsSetting
    {
        get
        {
            return _temperatureUnitsSettingField;
        }
        set
        {
            _temperatureUnitsSettingField = value;
            OnPropertyChanged("TemperatureUnitsSetting");
        }
    }
    SpeedUnit _speedUnitsSettingField;

    public SpeedUnit SpeedUnitsSetting
    {
        get
        {
            return _speedUnitsSettingField;
        }
        set
        {
            _speedUnitsSettingField = value;
            OnPropertyChanged("SpeedUnitsSetting");
        }
    }
    eLowranceColor _aT5Compatibility;

    public eLowranceColor AT5Compatibility
    {
        get
        {
            return _aT5Compatibility;
        }
        set
        {
            _aT5Compatibility = value;
            OnPropertyChanged("AT5Compatibility");
        }
    }

    /// <summary>
    /// Queried from the system on every read.
    /// </summary>
    public IEnumerable<TimeZoneInfo> TimeZones => TimeZoneInfo.GetSystemTimeZones();

    TimeZoneInfo _selectedTimeZone;
    bool _useHardwareAcceleration;

    /// <summary>
    /// No change notification is raised.
    /// </summary>
    public TimeZoneInfo SelectedTimeZone
    {
        get { return _selectedTimeZone; }
        set { _selectedTimeZone = value; }
    }

    EquipmentProfilesViewModel _equipmentProfileListboxViewModel;
    EquipmentProfileViewModel _defaultEquipmentProfile;

    /// <summary>
    /// Resolved lazily by matching AppState.DefaultProfile() against the profile list with ==; if
    /// nothing matches, the field stays null and the search is tried again on the next read.
    /// </summary>
    public EquipmentProfileViewModel DefaultEquipmentProfile
    {
        get
        {
            if (_defaultEquipmentProfile == null && AppState.DefaultProfile() != null)
                _defaultEquipmentProfile =
                    EquipmentProfileListboxViewModel.EquipmentProfiles.FirstOrDefault(a =>
                        a.EquipmentProfile == AppState.DefaultProfile());
            return _defaultEquipmentProfile;
        }
        set
        {
            _defaultEquipmentProfile = value;
            OnPropertyChanged("DefaultEquipmentProfile");
        }
    }
    string _wXTideLocation;

    public string WXTideLocation
    {
        get
        {
            return _wXTideLocation;
        }
        set
        {
            _wXTideLocation = value;
            OnPropertyChanged("WXTideLocation");
        }
    }

    public ICommand LocateWXTide => new RelayCommand(a => AttemptWXTideLocate());

    /// <summary>
    /// A 64-bit process (IntPtr.Size is 8) or a 32-bit process on 64-bit Windows
    /// (PROCESSOR_ARCHITEW6432 set) gets ProgramFiles(x86); otherwise ProgramFiles.
    /// </summary>
    private static string LocateDefault()
    {
        if ((IntPtr.Size == sizeof(Int64) || (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432")))))
            return Environment.GetEnvironmentVariable("ProgramFiles(x86)");

        return Environment.GetEnvironmentVariable("ProgramFiles");
    }

    /// <summary>
    /// The file is accepted only when its name, not just its extension, matches the looked-up name
    /// ignoring case and the file exists; otherwise WXTideLocation is unchanged.
    /// </summary>
    void AttemptWXTideLocate()
    {
        bool ok = true;
        OpenFileDialog openFileDialog = new OpenFileDialog();
        if (WXTideLocation != string.Empty)
            openFileDialog.InitialDirectory = Path.GetDirectoryName(WXTideLocation);
        else
            openFileDialog.InitialDirectory = LocateDefault();
        openFileDialog.Filter = StringTable.Lookup(303848315);
        openFileDialog.FilterIndex = 1;
        openFileDialog.RestoreDirectory = true;
        openFileDialog.Multiselect = false;
        openFileDialog.CheckFileExists = true;
        if (openFileDialog.ShowDialog() == ok && string.Equals(Path.GetFileName(openFileDialog.FileName),
                StringTable.Lookup(303848098), StringComparison.CurrentCultureIgnoreCase))
        {
            if (File.Exists(openFileDialog.FileName))
            {
                WXTideLocation = openFileDialog.FileName;
            }
        }
    }

    public ICommand LocateIMC => new RelayCommand(a => AttemptIMCLocate());

    /// <summary>
    /// Unlike the WXTide browser there is no fallback folder when no location is stored; the file
    /// name must match, and the file then passes a version check.
    /// </summary>
    void AttemptIMCLocate()
    {
        bool ok = true;
        OpenFileDialog openFileDialog = new OpenFileDialog();
        if (IMCLocation != string.Empty)
            openFileDialog.InitialDirectory = Path.GetDirectoryName(IMCLocation);
        openFileDialog.Filter = StringTable.Lookup(303869814);
        openFileDialog.FilterIndex = 1;
        openFileDialog.RestoreDirectory = true;
        openFileDialog.Multiselect = false;
        openFileDialog.CheckFileExists = true;
        if (openFileDialog.ShowDialog() == ok && string.Equals(Path.GetFileName(openFileDialog.FileName),
                StringTable.Lookup(303869898), StringComparison.CurrentCultureIgnoreCase))
        {
            if (File.Exists(openFileDialog.FileName))
            {
                // The version check compares the version numbers, so 10.0 ranks above 9.1. Versions
                // below the minimum show a message and leave IMCLocation unchanged.
                var fileVersion = FileVersionInfo.GetVersionInfo(openFileDialog.FileName);
                // If the minimum version text does not parse, the check is skipped and the file is
                // accepted.
                if (Version.TryParse(StringTable.Lookup(303846532), out var minimumVersion) &&
                        new Version(fileVersion.FileMajorPart, fileVersion.FileMinorPart, fileVersion.FileBuildPart, fileVersion.FilePrivatePart) < minimumVersion)
                {
                    MessageDialog w = new MessageDialog();
                    w.DataContext = new MessageDialogViewModel
                    {
                        Title = StringTable.Lookup(303869920),
                        Header = StringTable.Lookup(303869920),
                        Message = StringTable.Lookup(303846550),
                        CloseButtonText = StringTable.Lookup(303954214)
                    };
                    w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    w.Owner = Application.Current.MainWindow;
                    w.ShowDialog();
                }
                else
                {
                    IMCLocation = openFileDialog.FileName;
                }
            }
        }
    }

    string _iMCLocation;

    public string IMCLocation
    {
        get
        {
            return _iMCLocation;
        }
        set
        {
            _iMCLocation = value;
            OnPropertyChanged("IMCLocation");
        }
    }

    public ICommand ExportSettings => new RelayCommand(a => ExportSettingsToFile());

    /// <summary>
    /// Copies the per-user configuration file to the chosen path, overwriting it; copy failures are
    /// reported through ExceptionReporter rather than thrown.
    /// </summary>
    void ExportSettingsToFile()
    {
        bool ok = true;
        String configPath =
        ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
        SaveFileDialog dialog = new SaveFileDialog { Title = StringTable.Lookup(303846866), Filter = StringTable.Lookup(303846785), FileName = StringTable.Lookup(303942748) };
        if (dialog.ShowDialog() == ok)
        {
            try
            {
                File.Copy(configPath, dialog.FileName, true);
            }
            catch (Exception e)
            {
                ExceptionReporter.ReportException(e);
            }
        }
    }

    public ICommand ImportSettings => new RelayCommand(a => ImportSettingsFromFile());

    /// <summary>
    /// Asks for confirmation first, then backs up the current configuration to a temp file, copies
    /// the chosen file over it and reloads the settings, the store and palettes in that order. If
    /// any of that throws, the backup is copied back and the same reloads run again.
    /// </summary>
    void ImportSettingsFromFile()
    {
        bool ok = true;
        MessageDialog w = new MessageDialog();
        w.DataContext = new MessageDialogViewModel
        {
            Title = StringTable.Lookup(303846840),
            Header = StringTable.Lookup(303845959),
            Message = StringTable.Lookup(303846011),
            CloseButtonText = StringTable.Lookup(303859959),
            ShowCancelButton = true
        };
        w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        w.Owner = Application.Current.MainWindow;
        if (w.ShowDialog() == ok)
        {
            OpenFileDialog dialog = new OpenFileDialog { Title = StringTable.Lookup(303846221), Filter = StringTable.Lookup(303846785) };
            if (dialog.ShowDialog() == ok)
            {
                try
                {
                    String configPath =
                        ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal)
                            .FilePath;
                    // GetTempPath ends with a separator, so appending a new GUID gives a unique
                    // file name in the temp folder.
                    String tempConfigPath = Path.GetTempPath() + Guid.NewGuid().ToString();
                    File.Copy(configPath, tempConfigPath, true);
                    try
                    {
                        File.Copy(dialog.FileName, configPath, true);
                        LorroZo.Properties.Settings.GetInstance().Reload();
                        SettingsStore.Reload();
                        PaletteFactory.Reload();
                        MessageBoxHelper.ShowMessage(StringTable.Lookup(303846268), StringTable.Lookup(303846148),
                            StringTable.Lookup(303846177), null, false);
                        // The window closes only after a successful import.
                        CloseDialog();
                    }
                    catch (Exception)
                    {
                        File.Copy(tempConfigPath, configPath, true);
                        LorroZo.Properties.Settings.GetInstance().Reload();
                        SettingsStore.Reload();
                        PaletteFactory.Reload();
                        MessageBoxHelper.ShowMessage(StringTable.Lookup(303846392), StringTable.Lookup(303846284),
                            StringTable.Lookup(303846313), null, false);
                    }
                    // Reached after both success and restore; if the restore copy itself throws,
                    // the outer catch reports it and the temp file is left in place.
                    File.Delete(tempConfigPath);
                }
                catch (Exception e)
                {
                    ExceptionReporter.ReportException(e);
                }
            }
        }
    }
}
