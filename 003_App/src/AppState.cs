#region Using Directives

using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using LorroZo;
using LorroZo.FileHandling.IMC.Protobuf;
using LorroZo.MapTiles;
using LorroZo.Models;
using LorroZo.Properties;

#endregion

/// <summary>
/// The persisted settings and paths, read from and written to the user settings; every setter
/// saves at once.
/// </summary>
public static class AppState
{
	/// <summary>
	/// Set when a setting's type needs an assembly this machine lacks (WPF off Windows): the
	/// settings can't be loaded, so every setting keeps its declared default and nothing is saved.
	/// A read on another thread that meets the settings half loaded by that failure finds its
	/// setting missing, for the same reason.
	/// </summary>
	private static bool _unavailable;

	/// <summary>
	/// Reads a setting by its property name, the key ApplicationSettingsBase gives it (the generated
	/// properties look their keys up through the hidden string table).
	/// </summary>
	private static T Get<T>(string name)
	{
		if (!_unavailable)
		{
			try
			{
				return (T)Settings.GetInstance()[name];
			}
			catch (System.Exception e) when (e is FileNotFoundException || e is SettingsPropertyNotFoundException)
			{
				_unavailable = true;
			}
		}
		string text = typeof(Settings).GetProperty(name)?.GetCustomAttribute<DefaultSettingValueAttribute>()?.Value;
		TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
		return text != null && converter.CanConvertFrom(typeof(string)) ? (T)converter.ConvertFromInvariantString(text) : default(T);
	}

	private static void Set(string name, object value)
	{
		if (!_unavailable)
		{
			Settings.GetInstance()[name] = value;
		}
	}

	private static void Save()
	{
		if (!_unavailable)
		{
			Settings.GetInstance().Save();
		}
	}

	public static eTimeDisplaySetting GetTimeDisplaySetting() => Get<eTimeDisplaySetting>(nameof(Settings.TimeDisplay));

	public static void SetTimeDisplaySetting(eTimeDisplaySetting value) { Set(nameof(Settings.TimeDisplay), value); Save(); }

	public static LorroZo.Core.Geo.Display.eGPSDisplaySetting GetGPSDisplaySetting() => (LorroZo.Core.Geo.Display.eGPSDisplaySetting)Get<Views.CoordinateFormat>(nameof(Settings.GPSUnitsDisplay));

	public static void SetGPSDisplaySetting(LorroZo.Core.Geo.Display.eGPSDisplaySetting value) { Set(nameof(Settings.GPSUnitsDisplay), (Views.CoordinateFormat)value); Save(); }

	public static LorroZo.Core.Geo.Display.eDistanceUnitsSetting GetDistanceUnitsSetting() => (LorroZo.Core.Geo.Display.eDistanceUnitsSetting)Get<Views.UnitSystem>(nameof(Settings.DistanceUnitsDisplay));

	public static void SetDistanceUnitsSetting(LorroZo.Core.Geo.Display.eDistanceUnitsSetting value) { Set(nameof(Settings.DistanceUnitsDisplay), (Views.UnitSystem)value); Save(); }

	public static eDepthUnitsSetting GetDepthUnitsSetting() => Get<eDepthUnitsSetting>(nameof(Settings.DepthUnitsDisplay));

	public static void SetDepthUnitsSetting(eDepthUnitsSetting value) { Set(nameof(Settings.DepthUnitsDisplay), value); Save(); }

	public static string GetTimeZone() => Get<string>(nameof(Settings.DefaultTimeZoneId));

	public static void SetTimeZone(string value) { Set(nameof(Settings.DefaultTimeZoneId), value); Save(); }

	public static bool GetShowMap() => Get<bool>(nameof(Settings.ShowBackgroundMap));

	public static void SetShowMap(bool value) { Set(nameof(Settings.ShowBackgroundMap), value); Save(); }

	public static BackgroundMapDirectoryCollection GetRecentMapDirectories() => Get<BackgroundMapDirectoryCollection>(nameof(Settings.BackgroundMapDirectories));

	public static void SetRecentMapDirectories(BackgroundMapDirectoryCollection value) { Set(nameof(Settings.BackgroundMapDirectories), value); Save(); }

	/// <summary>The stored sonar viewer defaults, else those of a new SonarViewerDefaults (the settings window reads each channel's).</summary>
	public static SonarViewerDefaults GetSessionSonarSettings() => Get<SonarViewerDefaults>(nameof(Settings.SonarViewerDefaults)) ?? new SonarViewerDefaults();

	public static void SetSessionSonarSettings(SonarViewerDefaults value) { Set(nameof(Settings.SonarViewerDefaults), value); Save(); }

	public static DefaultPalettes GetSessionColourPalette() => Get<DefaultPalettes>(nameof(Settings.DefaultPalettes));

	public static void SetSessionColourPalette(DefaultPalettes value) { Set(nameof(Settings.DefaultPalettes), value); Save(); }

	/// <summary>
	/// The remembered choices of the export dialogs; the track, waypoint and map-layer dialogs all
	/// read and write this one, the project's.
	/// </summary>
	public static LorroZo.FileHandling.ExportOptions GetExportOptions() => Get<LorroZo.FileHandling.ExportOptions>(nameof(Settings.ProjectExportOptions));

	public static void SetExportOptions(LorroZo.FileHandling.ExportOptions value) { Set(nameof(Settings.ProjectExportOptions), value); Save(); }

	/// <summary>
	/// The setting that keeps a sonar channel's saved display state; the sidescan channels share
	/// one.
	/// </summary>
	private static string DisplayStateSetting(LorroZo.Core.eSonarChannel channel)
	{
		switch (channel)
		{
			case LorroZo.Core.eSonarChannel.Primary:
				return nameof(Settings.SonarPrimaryDefaults);
			case LorroZo.Core.eSonarChannel.Secondary:
				return nameof(Settings.SonarSecondaryDefaults);
			case LorroZo.Core.eSonarChannel.Downscan:
				return nameof(Settings.SonarDownscanDefaults);
			default:
				return nameof(Settings.SonarSidescanDefaults);
		}
	}

	public static LorroZo.ViewModels.ViewModelStateSerializers.SonarViewerDisplayChannelStateSerializer GetDisplayState(LorroZo.Core.eSonarChannel channel) => Get<LorroZo.ViewModels.ViewModelStateSerializers.SonarViewerDisplayChannelStateSerializer>(DisplayStateSetting(channel));

	public static void PutDisplayState(LorroZo.ViewModels.ViewModelStateSerializers.SonarViewerDisplayChannelStateSerializer value, LorroZo.Core.eSonarChannel channel) { Set(DisplayStateSetting(channel), value); Save(); }

	public static bool GetSerialFlag() => Get<bool>(nameof(Settings.UseTwoNMEAPorts));

	public static void SetSerialFlag(bool value) { Set(nameof(Settings.UseTwoNMEAPorts), value); Save(); }

	public static SerialPortInfo GetPrimarySerialPort() => Get<SerialPortInfo>(nameof(Settings.NMEADepthPort));

	public static void SetPrimarySerialPort(SerialPortInfo value) { Set(nameof(Settings.NMEADepthPort), value); Save(); }

	public static SerialPortInfo GetSecondarySerialPort() => Get<SerialPortInfo>(nameof(Settings.NMEAPositionPort));

	public static void SetSecondarySerialPort(SerialPortInfo value) { Set(nameof(Settings.NMEAPositionPort), value); Save(); }

	/// <summary>SettingsStore reads the temperature units as its position format.</summary>
	public static Views.TemperatureUnit GetPositionFormat() => Get<Views.TemperatureUnit>(nameof(Settings.TemperatureUnitsDisplay));

	public static void SetPositionFormat(Views.TemperatureUnit value) { Set(nameof(Settings.TemperatureUnitsDisplay), value); Save(); }

	/// <summary>SettingsStore reads the speed units as its heading format.</summary>
	public static Views.SpeedUnit GetHeadingFormat() => Get<Views.SpeedUnit>(nameof(Settings.SpeedUnitsDisplay));

	public static void SetHeadingFormat(Views.SpeedUnit value) { Set(nameof(Settings.SpeedUnitsDisplay), value); Save(); }

	public static bool GetRequestFlag() => Get<bool>(nameof(Settings.HardwareAcceleration));

	public static void SetRequestFlag(bool value) { Set(nameof(Settings.HardwareAcceleration), value); Save(); }

	public static bool GetAutoConnect() => Get<bool>(nameof(Settings.NMEAApplyLatency));

	public static void SetAutoConnect(bool value) { Set(nameof(Settings.NMEAApplyLatency), value); Save(); }

	public static double GetDepthOffset() => Get<double>(nameof(Settings.NMEAForwardAftOffset));

	public static void SetDepthOffset(double value) { Set(nameof(Settings.NMEAForwardAftOffset), value); Save(); }

	public static double GetSpeedOffset() => Get<double>(nameof(Settings.NMEAPortStarboardOffset));

	public static void SetSpeedOffset(double value) { Set(nameof(Settings.NMEAPortStarboardOffset), value); Save(); }

	public static string HelpfileLocation
	{
		get { return Get<string>(nameof(Settings.HelpfileLocation)); }
		set { Set(nameof(Settings.HelpfileLocation), value); Save(); }
	}

	public static Views.RasterFormat PolygonColourScheme
	{
		get { return Get<Views.RasterFormat>(nameof(Settings.PolygonColourScheme)); }
		set { Set(nameof(Settings.PolygonColourScheme), value); Save(); }
	}

	public static Views.RasterFormat PolyLineColourScheme
	{
		get { return Get<Views.RasterFormat>(nameof(Settings.PolyLineColourScheme)); }
		set { Set(nameof(Settings.PolyLineColourScheme), value); Save(); }
	}

	/// <summary>The tide predictor the App starts.</summary>
	public static string GetWXTideLocation() => Get<string>(nameof(Settings.WXTidePath));

	public static void SetWXTideLocation(string value) { Set(nameof(Settings.WXTidePath), value); Save(); }

	/// <summary>The chart compiler the App starts (ExportProcessBuilder passes it --imcfile).</summary>
	public static string GetIMCLocation() => Get<string>(nameof(Settings.IMCPath));

	public static void SetIMCLocation(string value) { Set(nameof(Settings.IMCPath), value); Save(); }

	/// <summary>The folder the map tiles are cached in; empty while none is set.</summary>
	public static string GetTileCachePath() => Get<string>(nameof(Settings.TileCachePath));

	public static void SetTileCachePath(string value) { Set(nameof(Settings.TileCachePath), value); Save(); }

	public static MapStyle GetMapExportStyle() => Get<MapStyle>(nameof(Settings.LastPresetMapStyle));

	public static void SetMapExportStyle(MapStyle value) { Set(nameof(Settings.LastPresetMapStyle), value); Save(); }

	public static atlasOptions.eAtlasVersion GetAtlasVersion() => (atlasOptions.eAtlasVersion)Get<int>(nameof(Settings.PresetAtlasVersion));

	public static void SetAtlasVersionPreference(atlasOptions.eAtlasVersion value) { Set(nameof(Settings.PresetAtlasVersion), (int)value); Save(); }

	public static ApplicationWindowState GetWindowState() => Get<ApplicationWindowState>(nameof(Settings.ApplicationWindowState));

	public static void SetWindowState(ApplicationWindowState value) { Set(nameof(Settings.ApplicationWindowState), value); Save(); }

	public static ApplicationLayout GetLayout() => Get<ApplicationLayout>(nameof(Settings.ApplicationLayout));

	public static void SetLayout(ApplicationLayout value) { Set(nameof(Settings.ApplicationLayout), value); Save(); }

	public static SerializableMapSourceCollection GetMapSourceCollection() => Get<SerializableMapSourceCollection>(nameof(Settings.MapTileSources));

	public static void SetMapSourceCollection(SerializableMapSourceCollection value) { Set(nameof(Settings.MapTileSources), value); Save(); }

	public static SerializableWMTSServerDetailsCollection GetWMTSServerDetails() => Get<SerializableWMTSServerDetailsCollection>(nameof(Settings.WMTSServerDetails));

	public static void SetWMTSServerDetails(SerializableWMTSServerDetailsCollection value) { Set(nameof(Settings.WMTSServerDetails), value); Save(); }

	public static string GetDefaultMapSource() => Get<string>(nameof(Settings.DefaultMapSource));

	public static void SetDefaultMapSource(string value) { Set(nameof(Settings.DefaultMapSource), value); Save(); }

	public static NMEAImportSentences GetNmeaImportSentences() => Get<NMEAImportSentences>(nameof(Settings.NMEAImportSettings));

	public static void SetNmeaImportSentences(NMEAImportSentences value) { Set(nameof(Settings.NMEAImportSettings), value); Save(); }

	public static PaletteCollection GetUserPalettes() => Get<PaletteCollection>(nameof(Settings.UserPalettes));

	public static void SetUserPalettes(PaletteCollection value) { Set(nameof(Settings.UserPalettes), value); Save(); }

	/// <summary>The CSV import settings; null while none were stored.</summary>
	public static LorroZo.FileHandling.csv_import_options GetCsvImportOptions() => Get<LorroZo.FileHandling.csv_import_options>(nameof(Settings.CSVImportOptions));

	public static GPSSounderProfileCollection GetProfiles() => Get<GPSSounderProfileCollection>(nameof(Settings.EquipmentProfiles));

	/// <summary>The stored index picks the profile; an index out of range (-1 by default) gives null.</summary>
	public static GPSSounderProfile DefaultProfile()
	{
		int index = Get<int>(nameof(Settings.DefaultEquipmentProfile));
		var profiles = GetProfiles();
		return profiles != null && index >= 0 && index < profiles.Count ? profiles[index] : null;
	}

	public static void SetDefaultProfile(GPSSounderProfile profile)
	{
		var profiles = GetProfiles();
		Set(nameof(Settings.DefaultEquipmentProfile), profile == null || profiles == null ? -1 : profiles.IndexOf(profile));
		Save();
	}

	/// <summary>Most recent first; existingOnly leaves out files no longer on disk.</summary>
	public static IEnumerable<string> RecentWorkspaces(bool existingOnly)
	{
		IEnumerable<string> files = Get<StringCollection>(nameof(Settings.RecentWorkspaces))?.Cast<string>() ?? Enumerable.Empty<string>();
		return existingOnly ? files.Where(File.Exists).ToList() : files.ToList();
	}

	public static void AddRecentWorkspaceFile(string path)
	{
		var files = Get<StringCollection>(nameof(Settings.RecentWorkspaces));
		if (files == null)
			Set(nameof(Settings.RecentWorkspaces), files = new StringCollection());
		files.Remove(path);
		files.Insert(0, path);
		Save();
	}

	public static void RemoveWorkspaceFromHistory(string path)
	{
		Get<StringCollection>(nameof(Settings.RecentWorkspaces))?.Remove(path);
		Save();
	}
}
