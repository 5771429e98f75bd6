namespace LorroZo.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.4.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public Settings() {
        }
        
        public static Settings GetInstance() {
            return defaultInstance;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection RecentWorkspaces {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this[global::StringTable.Lookup(303892320)]));
            }
            set {
                this[global::StringTable.Lookup(303892320)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string LastGPSAssetDirectory {
            get {
                return ((string)(this[global::StringTable.Lookup(303892235)]));
            }
            set {
                this[global::StringTable.Lookup(303892235)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string Setting {
            get {
                return ((string)(this[global::StringTable.Lookup(303892247)]));
            }
            set {
                this[global::StringTable.Lookup(303892247)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public int DefaultEquipmentProfile {
            get {
                return ((int)(this[global::StringTable.Lookup(303892257)]));
            }
            set {
                this[global::StringTable.Lookup(303892257)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.Models.GPSSounderProfileCollection EquipmentProfiles {
            get {
                return ((global::LorroZo.Models.GPSSounderProfileCollection)(this[global::StringTable.Lookup(303892419)]));
            }
            set {
                this[global::StringTable.Lookup(303892419)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("UTC")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.eTimeDisplaySetting TimeDisplay {
            get {
                return ((global::LorroZo.eTimeDisplaySetting)(this[global::StringTable.Lookup(303892459)]));
            }
            set {
                this[global::StringTable.Lookup(303892459)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("DegreesMinutesDecimal")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::Views.CoordinateFormat GPSUnitsDisplay {
            get {
                return ((global::Views.CoordinateFormat)(this[global::StringTable.Lookup(303892473)]));
            }
            set {
                this[global::StringTable.Lookup(303892473)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("Metric")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.eDepthUnitsSetting DepthUnitsDisplay {
            get {
                return ((global::LorroZo.eDepthUnitsSetting)(this[global::StringTable.Lookup(303892355)]));
            }
            set {
                this[global::StringTable.Lookup(303892355)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("Metric")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::Views.UnitSystem DistanceUnitsDisplay {
            get {
                return ((global::Views.UnitSystem)(this[global::StringTable.Lookup(303892395)]));
            }
            set {
                this[global::StringTable.Lookup(303892395)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string DefaultTimeZoneId {
            get {
                return ((string)(this[global::StringTable.Lookup(303892406)]));
            }
            set {
                this[global::StringTable.Lookup(303892406)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string LastGPXFileSaveDirectory {
            get {
                return ((string)(this[global::StringTable.Lookup(303891550)]));
            }
            set {
                this[global::StringTable.Lookup(303891550)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.Models.BackgroundMapDirectoryCollection BackgroundMapDirectories {
            get {
                return ((global::LorroZo.Models.BackgroundMapDirectoryCollection)(this[global::StringTable.Lookup(303891577)]));
            }
            set {
                this[global::StringTable.Lookup(303891577)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string WXTidePath {
            get {
                return ((string)(this[global::StringTable.Lookup(303891480)]));
            }
            set {
                this[global::StringTable.Lookup(303891480)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string Slg2TxtPath {
            get {
                return ((string)(this[global::StringTable.Lookup(303891497)]));
            }
            set {
                this[global::StringTable.Lookup(303891497)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool ShowBackgroundMap {
            get {
                return ((bool)(this[global::StringTable.Lookup(303891519)]));
            }
            set {
                this[global::StringTable.Lookup(303891519)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("Gpx")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.ViewModels.eExportFormat ExportFormat {
            get {
                return ((global::LorroZo.ViewModels.eExportFormat)(this[global::StringTable.Lookup(303891655)]));
            }
            set {
                this[global::StringTable.Lookup(303891655)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("LorroZo")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.Models.eGPSOriginType GPXFormat {
            get {
                return ((global::LorroZo.Models.eGPSOriginType)(this[global::StringTable.Lookup(303891690)]));
            }
            set {
                this[global::StringTable.Lookup(303891690)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("OpenCycleLandscape")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::TileProvider MapTileSource {
            get {
                return ((global::TileProvider)(this[global::StringTable.Lookup(303891706)]));
            }
            set {
                this[global::StringTable.Lookup(303891706)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool ExportTideAdjustedDepths {
            get {
                return ((bool)(this[global::StringTable.Lookup(303891598)]));
            }
            set {
                this[global::StringTable.Lookup(303891598)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool ExportOriginalWaypointSymbols {
            get {
                return ((bool)(this[global::StringTable.Lookup(303891625)]));
            }
            set {
                this[global::StringTable.Lookup(303891625)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool WriteNamelessWaypointsAsIcons {
            get {
                return ((bool)(this[global::StringTable.Lookup(303891789)]));
            }
            set {
                this[global::StringTable.Lookup(303891789)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool HBUnicodeNames {
            get {
                return ((bool)(this[global::StringTable.Lookup(303891809)]));
            }
            set {
                this[global::StringTable.Lookup(303891809)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.SerialPortInfo NMEADepthPort {
            get {
                return ((global::LorroZo.SerialPortInfo)(this[global::StringTable.Lookup(303891722)]));
            }
            set {
                this[global::StringTable.Lookup(303891722)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.SerialPortInfo NMEAPositionPort {
            get {
                return ((global::LorroZo.SerialPortInfo)(this[global::StringTable.Lookup(303891742)]));
            }
            set {
                this[global::StringTable.Lookup(303891742)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool UseTwoNMEAPorts {
            get {
                return ((bool)(this[global::StringTable.Lookup(303891745)]));
            }
            set {
                this[global::StringTable.Lookup(303891745)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.PaletteCollection UserPalettes {
            get {
                return ((global::LorroZo.PaletteCollection)(this[global::StringTable.Lookup(303891915)]));
            }
            set {
                this[global::StringTable.Lookup(303891915)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public double NMEAPortStarboardOffset {
            get {
                return ((double)(this[global::StringTable.Lookup(303891934)]));
            }
            set {
                this[global::StringTable.Lookup(303891934)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public double NMEAForwardAftOffset {
            get {
                return ((double)(this[global::StringTable.Lookup(303891960)]));
            }
            set {
                this[global::StringTable.Lookup(303891960)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("Centigrade")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::Views.TemperatureUnit TemperatureUnitsDisplay {
            get {
                return ((global::Views.TemperatureUnit)(this[global::StringTable.Lookup(303891847)]));
            }
            set {
                this[global::StringTable.Lookup(303891847)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("Knots")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::Views.SpeedUnit SpeedUnitsDisplay {
            get {
                return ((global::Views.SpeedUnit)(this[global::StringTable.Lookup(303891873)]));
            }
            set {
                this[global::StringTable.Lookup(303891873)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool NMEAApplyLatency {
            get {
                return ((bool)(this[global::StringTable.Lookup(303891017)]));
            }
            set {
                this[global::StringTable.Lookup(303891017)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool NeedsUpgrade {
            get {
                return ((bool)(this[global::StringTable.Lookup(303891024)]));
            }
            set {
                this[global::StringTable.Lookup(303891024)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string IMCPath {
            get {
                return ((string)(this[global::StringTable.Lookup(303891047)]));
            }
            set {
                this[global::StringTable.Lookup(303891047)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.AT5UserPaletteCollection AT5UserPalettes {
            get {
                return ((global::LorroZo.AT5UserPaletteCollection)(this[global::StringTable.Lookup(303891057)]));
            }
            set {
                this[global::StringTable.Lookup(303891057)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool Upgrade16 {
            get {
                return ((bool)(this[global::StringTable.Lookup(303890971)]));
            }
            set {
                this[global::StringTable.Lookup(303890971)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool ShowRasterMessage {
            get {
                return ((bool)(this[global::StringTable.Lookup(303890987)]));
            }
            set {
                this[global::StringTable.Lookup(303890987)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool ShowVectorMessage {
            get {
                return ((bool)(this[global::StringTable.Lookup(303890995)]));
            }
            set {
                this[global::StringTable.Lookup(303890995)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool SimpleMode {
            get {
                return ((bool)(this[global::StringTable.Lookup(303891163)]));
            }
            set {
                this[global::StringTable.Lookup(303891163)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.DefaultPalettes DefaultPalettes {
            get {
                return ((global::LorroZo.DefaultPalettes)(this[global::StringTable.Lookup(303891176)]));
            }
            set {
                this[global::StringTable.Lookup(303891176)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.SonarViewerDefaults SonarViewerDefaults {
            get {
                return ((global::LorroZo.SonarViewerDefaults)(this[global::StringTable.Lookup(303891186)]));
            }
            set {
                this[global::StringTable.Lookup(303891186)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.ApplicationWindowState ApplicationWindowState {
            get {
                return ((global::LorroZo.ApplicationWindowState)(this[global::StringTable.Lookup(303891096)]));
            }
            set {
                this[global::StringTable.Lookup(303891096)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.ApplicationLayout ApplicationLayout {
            get {
                return ((global::LorroZo.ApplicationLayout)(this[global::StringTable.Lookup(303891109)]));
            }
            set {
                this[global::StringTable.Lookup(303891109)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string LastExportDirectory {
            get {
                return ((string)(this[global::StringTable.Lookup(303891277)]));
            }
            set {
                this[global::StringTable.Lookup(303891277)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.ViewModels.Mosaic.export_mosaic_options MosaicExportOptions {
            get {
                return ((global::LorroZo.ViewModels.Mosaic.export_mosaic_options)(this[global::StringTable.Lookup(303891307)]));
            }
            set {
                this[global::StringTable.Lookup(303891307)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.FileHandling.csv_import_options CSVImportOptions {
            get {
                return ((global::LorroZo.FileHandling.csv_import_options)(this[global::StringTable.Lookup(303891313)]));
            }
            set {
                this[global::StringTable.Lookup(303891313)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string HelpfileLocation {
            get {
                return ((string)(this[global::StringTable.Lookup(303891224)]));
            }
            set {
                this[global::StringTable.Lookup(303891224)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("VectorIsobath")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::MapStyle LastPresetMapStyle {
            get {
                return ((global::MapStyle)(this[global::StringTable.Lookup(303891235)]));
            }
            set {
                this[global::StringTable.Lookup(303891235)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.RecentFileList RecentGISFileList {
            get {
                return ((global::LorroZo.RecentFileList)(this[global::StringTable.Lookup(303891400)]));
            }
            set {
                this[global::StringTable.Lookup(303891400)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.RecentFileList RecentGISFolders {
            get {
                return ((global::LorroZo.RecentFileList)(this[global::StringTable.Lookup(303891408)]));
            }
            set {
                this[global::StringTable.Lookup(303891408)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.FileHandling.ExportOptions TrackExportOptions {
            get {
                return ((global::LorroZo.FileHandling.ExportOptions)(this[global::StringTable.Lookup(303891451)]));
            }
            set {
                this[global::StringTable.Lookup(303891451)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.FileHandling.ExportOptions ProjectExportOptions {
            get {
                return ((global::LorroZo.FileHandling.ExportOptions)(this[global::StringTable.Lookup(303891328)]));
            }
            set {
                this[global::StringTable.Lookup(303891328)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.FileHandling.ExportOptions WaypointExportOptions {
            get {
                return ((global::LorroZo.FileHandling.ExportOptions)(this[global::StringTable.Lookup(303891375)]));
            }
            set {
                this[global::StringTable.Lookup(303891375)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool HardwareAcceleration {
            get {
                return ((bool)(this[global::StringTable.Lookup(303890507)]));
            }
            set {
                this[global::StringTable.Lookup(303890507)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool ShowDXWarning {
            get {
                return ((bool)(this[global::StringTable.Lookup(303890518)]));
            }
            set {
                this[global::StringTable.Lookup(303890518)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("RGB")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::Views.RasterFormat PolygonColourScheme {
            get {
                return ((global::Views.RasterFormat)(this[global::StringTable.Lookup(303890554)]));
            }
            set {
                this[global::StringTable.Lookup(303890554)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("AT5")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::Views.RasterFormat PolyLineColourScheme {
            get {
                return ((global::Views.RasterFormat)(this[global::StringTable.Lookup(303890432)]));
            }
            set {
                this[global::StringTable.Lookup(303890432)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("12")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public int PresetAtlasVersion {
            get {
                return ((int)(this[global::StringTable.Lookup(303890479)]));
            }
            set {
                this[global::StringTable.Lookup(303890479)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("OpenCycleMap")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string DefaultMapSource {
            get {
                return ((string)(this[global::StringTable.Lookup(303952669)]));
            }
            set {
                this[global::StringTable.Lookup(303952669)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.MapTiles.SerializableMapSourceCollection MapTileSources {
            get {
                return ((global::LorroZo.MapTiles.SerializableMapSourceCollection)(this[global::StringTable.Lookup(303890484)]));
            }
            set {
                this[global::StringTable.Lookup(303890484)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.MapTiles.SerializableWMTSServerDetailsCollection WMTSServerDetails {
            get {
                return ((global::LorroZo.MapTiles.SerializableWMTSServerDetailsCollection)(this[global::StringTable.Lookup(303890649)]));
            }
            set {
                this[global::StringTable.Lookup(303890649)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.ViewModels.ViewModelStateSerializers.SonarViewerDisplayChannelStateSerializer SonarPrimaryDefaults {
            get {
                return ((global::LorroZo.ViewModels.ViewModelStateSerializers.SonarViewerDisplayChannelStateSerializer)(this[global::StringTable.Lookup(303890657)]));
            }
            set {
                this[global::StringTable.Lookup(303890657)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.ViewModels.ViewModelStateSerializers.SonarViewerDisplayChannelStateSerializer SonarSecondaryDefaults {
            get {
                return ((global::LorroZo.ViewModels.ViewModelStateSerializers.SonarViewerDisplayChannelStateSerializer)(this[global::StringTable.Lookup(303890572)]));
            }
            set {
                this[global::StringTable.Lookup(303890572)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.ViewModels.ViewModelStateSerializers.SonarViewerDisplayChannelStateSerializer SonarDownscanDefaults {
            get {
                return ((global::LorroZo.ViewModels.ViewModelStateSerializers.SonarViewerDisplayChannelStateSerializer)(this[global::StringTable.Lookup(303890601)]));
            }
            set {
                this[global::StringTable.Lookup(303890601)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.ViewModels.ViewModelStateSerializers.SonarViewerDisplayChannelStateSerializer SonarSidescanDefaults {
            get {
                return ((global::LorroZo.ViewModels.ViewModelStateSerializers.SonarViewerDisplayChannelStateSerializer)(this[global::StringTable.Lookup(303890613)]));
            }
            set {
                this[global::StringTable.Lookup(303890613)] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::LorroZo.NMEAImportSentences NMEAImportSettings {
            get {
                return ((global::LorroZo.NMEAImportSentences)(this[global::StringTable.Lookup(303890769)]));
            }
            set {
                this[global::StringTable.Lookup(303890769)] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string TileCachePath {
            get {
                return ((string)(this["TileCachePath"]));
            }
            set {
                this["TileCachePath"] = value;
            }
        }
    }
}
