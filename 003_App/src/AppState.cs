#region Using Directives

using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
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
	private static Settings S => Settings.GetInstance();

	private static void Save()
	{
		S.Save();
	}

	public static eTimeDisplaySetting GetTimeDisplaySetting() => S.TimeDisplay;

	public static void SetTimeDisplaySetting(eTimeDisplaySetting value) { S.TimeDisplay = value; Save(); }

	public static LorroZo.Core.Geo.Display.eGPSDisplaySetting GetGPSDisplaySetting() => (LorroZo.Core.Geo.Display.eGPSDisplaySetting)S.GPSUnitsDisplay;

	public static void SetGPSDisplaySetting(LorroZo.Core.Geo.Display.eGPSDisplaySetting value) { S.GPSUnitsDisplay = (Views.CoordinateFormat)value; Save(); }

	public static LorroZo.Core.Geo.Display.eDistanceUnitsSetting GetDistanceUnitsSetting() => (LorroZo.Core.Geo.Display.eDistanceUnitsSetting)S.DistanceUnitsDisplay;

	public static void SetDistanceUnitsSetting(LorroZo.Core.Geo.Display.eDistanceUnitsSetting value) { S.DistanceUnitsDisplay = (Views.UnitSystem)value; Save(); }

	public static eDepthUnitsSetting GetDepthUnitsSetting() => S.DepthUnitsDisplay;

	public static void SetDepthUnitsSetting(eDepthUnitsSetting value) { S.DepthUnitsDisplay = value; Save(); }

	public static string GetTimeZone() => S.DefaultTimeZoneId;

	public static void SetTimeZone(string value) { S.DefaultTimeZoneId = value; Save(); }

	public static bool GetShowMap() => S.ShowBackgroundMap;

	public static void SetShowMap(bool value) { S.ShowBackgroundMap = value; Save(); }

	public static BackgroundMapDirectoryCollection GetRecentMapDirectories() => S.BackgroundMapDirectories;

	public static void SetRecentMapDirectories(BackgroundMapDirectoryCollection value) { S.BackgroundMapDirectories = value; Save(); }

	public static SonarViewerDefaults GetSessionSonarSettings() => S.SonarViewerDefaults;

	public static void SetSessionSonarSettings(SonarViewerDefaults value) { S.SonarViewerDefaults = value; Save(); }

	public static DefaultPalettes GetSessionColourPalette() => S.DefaultPalettes;

	public static void SetSessionColourPalette(DefaultPalettes value) { S.DefaultPalettes = value; Save(); }

	public static bool GetSerialFlag() => S.UseTwoNMEAPorts;

	public static void SetSerialFlag(bool value) { S.UseTwoNMEAPorts = value; Save(); }

	public static SerialPortInfo GetPrimarySerialPort() => S.NMEADepthPort;

	public static void SetPrimarySerialPort(SerialPortInfo value) { S.NMEADepthPort = value; Save(); }

	public static SerialPortInfo GetSecondarySerialPort() => S.NMEAPositionPort;

	public static void SetSecondarySerialPort(SerialPortInfo value) { S.NMEAPositionPort = value; Save(); }

	/// <summary>SettingsStore reads the temperature units as its position format.</summary>
	public static Views.TemperatureUnit GetPositionFormat() => S.TemperatureUnitsDisplay;

	public static void SetPositionFormat(Views.TemperatureUnit value) { S.TemperatureUnitsDisplay = value; Save(); }

	/// <summary>SettingsStore reads the speed units as its heading format.</summary>
	public static Views.SpeedUnit GetHeadingFormat() => S.SpeedUnitsDisplay;

	public static void SetHeadingFormat(Views.SpeedUnit value) { S.SpeedUnitsDisplay = value; Save(); }

	public static bool GetRequestFlag() => S.HardwareAcceleration;

	public static void SetRequestFlag(bool value) { S.HardwareAcceleration = value; Save(); }

	public static bool GetAutoConnect() => S.NMEAApplyLatency;

	public static void SetAutoConnect(bool value) { S.NMEAApplyLatency = value; Save(); }

	public static double GetDepthOffset() => S.NMEAForwardAftOffset;

	public static void SetDepthOffset(double value) { S.NMEAForwardAftOffset = value; Save(); }

	public static double GetSpeedOffset() => S.NMEAPortStarboardOffset;

	public static void SetSpeedOffset(double value) { S.NMEAPortStarboardOffset = value; Save(); }

	public static string HelpfileLocation
	{
		get { return S.HelpfileLocation; }
		set { S.HelpfileLocation = value; Save(); }
	}

	public static Views.RasterFormat PolygonColourScheme
	{
		get { return S.PolygonColourScheme; }
		set { S.PolygonColourScheme = value; Save(); }
	}

	public static Views.RasterFormat PolyLineColourScheme
	{
		get { return S.PolyLineColourScheme; }
		set { S.PolyLineColourScheme = value; Save(); }
	}

	/// <summary>The tide predictor the App starts.</summary>
	public static string GetWXTideLocation() => S.WXTidePath;

	public static void SetWXTideLocation(string value) { S.WXTidePath = value; Save(); }

	/// <summary>The chart compiler the App starts (ExportProcessBuilder passes it --imcfile).</summary>
	public static string GetIMCLocation() => S.IMCPath;

	public static void SetIMCLocation(string value) { S.IMCPath = value; Save(); }

	public static MapStyle GetMapExportStyle() => S.LastPresetMapStyle;

	public static atlasOptions.eAtlasVersion GetAtlasVersion() => (atlasOptions.eAtlasVersion)S.PresetAtlasVersion;

	public static void SetAtlasVersionPreference(atlasOptions.eAtlasVersion value) { S.PresetAtlasVersion = (int)value; Save(); }

	public static ApplicationWindowState GetWindowState() => S.ApplicationWindowState;

	public static void SetWindowState(ApplicationWindowState value) { S.ApplicationWindowState = value; Save(); }

	public static ApplicationLayout GetLayout() => S.ApplicationLayout;

	public static void SetLayout(ApplicationLayout value) { S.ApplicationLayout = value; Save(); }

	public static SerializableMapSourceCollection GetMapSourceCollection() => S.MapTileSources;

	public static void SetMapSourceCollection(SerializableMapSourceCollection value) { S.MapTileSources = value; Save(); }

	public static string GetDefaultMapSource() => S.DefaultMapSource;

	public static void SetDefaultMapSource(string value) { S.DefaultMapSource = value; Save(); }

	public static NMEAImportSentences GetNmeaImportSentences() => S.NMEAImportSettings;

	public static void SetNmeaImportSentences(NMEAImportSentences value) { S.NMEAImportSettings = value; Save(); }

	public static GPSSounderProfileCollection GetProfiles() => S.EquipmentProfiles;

	/// <summary>The stored index picks the profile; an index out of range (-1 by default) gives null.</summary>
	public static GPSSounderProfile DefaultProfile()
	{
		int index = S.DefaultEquipmentProfile;
		return S.EquipmentProfiles != null && index >= 0 && index < S.EquipmentProfiles.Count ? S.EquipmentProfiles[index] : null;
	}

	public static void SetDefaultProfile(GPSSounderProfile profile)
	{
		S.DefaultEquipmentProfile = profile == null || S.EquipmentProfiles == null ? -1 : S.EquipmentProfiles.IndexOf(profile);
		Save();
	}

	/// <summary>Most recent first; existingOnly leaves out files no longer on disk.</summary>
	public static IEnumerable<string> RecentWorkspaces(bool existingOnly)
	{
		IEnumerable<string> files = S.RecentWorkspaces?.Cast<string>() ?? Enumerable.Empty<string>();
		return existingOnly ? files.Where(File.Exists).ToList() : files.ToList();
	}

	public static void AddRecentWorkspaceFile(string path)
	{
		if (S.RecentWorkspaces == null)
			S.RecentWorkspaces = new StringCollection();
		S.RecentWorkspaces.Remove(path);
		S.RecentWorkspaces.Insert(0, path);
		Save();
	}

	public static void RemoveWorkspaceFromHistory(string path)
	{
		S.RecentWorkspaces?.Remove(path);
		Save();
	}
}
