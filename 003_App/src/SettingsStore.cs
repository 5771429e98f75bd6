/*
 * Static facade over AppState for user settings. The static constructor sets precision to 6 and
 * loads cached copies of the display, time zone, map and sonar settings. Getters for those read
 * the cache, and setters update the cache and then persist through AppState. Serial ports, flags,
 * offsets, auto-connect and the help file location are not cached; each call goes straight to
 * AppState. Reload re-reads the cached values and is needed after AppState changes outside this
 * class, or the cache stays stale.
 */
#region Using Directives

using System;
using LorroZo;
using eDistanceUnitsSetting = LorroZo.Core.Geo.Display.eDistanceUnitsSetting;
using eGPSDisplaySetting = LorroZo.Core.Geo.Display.eGPSDisplaySetting;
using LorroZo.FileHandling.Lowrance;
using LorroZo.Models;
using Views;

#endregion

public static class SettingsStore
{
	/// <summary>
	/// The sonar defaults and colour palette are held as session values and replaced as a whole by
	/// their setters.
	/// </summary>
	private static SonarViewerDefaults _sessionSonarSettings;

	private static DefaultPalettes _sessionColourPalette;

	/// <summary>
	/// Subscribers to this public field are called by RaiseSettingChanged, which always passes a
	/// null sender.
	/// </summary>
	public static ModelEventHandler settingChanged;

	private static eTimeDisplaySetting _timeDisplaySetting;

	private static eGPSDisplaySetting _gpsDisplaySetting;

	private static TemperatureUnit _positionFormat;

	private static SpeedUnit _headingFormat;

	/// <summary>
	/// Precision lives only in memory. Initialise does not touch it, so Reload keeps the current
	/// value, and SetPrecision does not persist it.
	/// </summary>
	private static int _precision;

	private static eDistanceUnitsSetting _distanceUnitsSetting;

	private static eDepthUnitsSetting _depthUnitsSetting;

	private static string _timeZoneId;

	private static BackgroundMapDirectoryCollection _backgroundMapDirectories;

	private static bool _showBackgroundMap;

	static SettingsStore()
	{
		// Precision is set before Initialise, which neither reads nor overwrites it.
		_precision = 6;
		Initialise();
	}

	public static void Reload()
	{
		Initialise();
	}

	/// <summary>
	/// Each value is read from AppState independently, and each one overwrites its cached copy.
	/// </summary>
	private static void Initialise()
	{
		_timeDisplaySetting = AppState.GetTimeDisplaySetting();
		_gpsDisplaySetting = AppState.GetGPSDisplaySetting();
		_distanceUnitsSetting = AppState.GetDistanceUnitsSetting();
		_depthUnitsSetting = AppState.GetDepthUnitsSetting();
		_timeZoneId = AppState.GetTimeZone();
		_showBackgroundMap = AppState.GetShowMap();
		_backgroundMapDirectories = AppState.GetRecentMapDirectories();
		_positionFormat = AppState.GetPositionFormat();
		_headingFormat = AppState.GetHeadingFormat();
		_sessionSonarSettings = AppState.GetSessionSonarSettings();
		_sessionColourPalette = AppState.GetSessionColourPalette();
	}

	public static SonarViewerDefaults GetSonarViewerDefaults()
	{
		return _sessionSonarSettings;
	}

	/// <summary>
	/// The cache is updated before persisting, so getters see the new value even if the AppState
	/// call throws.
	/// </summary>
	public static void SetSonarViewerDefaults(SonarViewerDefaults sonarViewerSettings)
	{
		_sessionSonarSettings = sonarViewerSettings;
		AppState.SetSessionSonarSettings(sonarViewerSettings);
	}

	public static DefaultPalettes GetDefaultPalettes()
	{
		return _sessionColourPalette;
	}

	public static void SetDefaultPalettes(DefaultPalettes sonarColourPalette)
	{
		_sessionColourPalette = sonarColourPalette;
		AppState.SetSessionColourPalette(sonarColourPalette);
	}

	/// <summary>
	/// This flag is not cached: each call reads AppState.
	/// </summary>
	public static bool GetRequestFlag()
	{
		return AppState.GetRequestFlag();
	}

	public static void SetRequestFlag(bool value)
	{
		AppState.SetRequestFlag(value);
	}

	public static string HelpfileLocation
	{
		get
		{
			return AppState.HelpfileLocation;
		}
		set
		{
			AppState.HelpfileLocation = value;
		}
	}

	/// <summary>
	/// Subscribers receive ColourChangeArgs carrying both flags. With no subscribers, nothing
	/// happens.
	/// </summary>
	public static void RaiseSettingChanged(bool isRefreshRequired, ItemListHolder source)
	{
		settingChanged?.Invoke(null, new ColourChangeArgs
		{
			IsRefreshRequired = isRefreshRequired,
			Source = source
		});
	}

	public static eTimeDisplaySetting TimeDisplaySetting
	{
		get
		{
			return _timeDisplaySetting;
		}
		set
		{
			_timeDisplaySetting = value;
			AppState.SetTimeDisplaySetting(value);
		}
	}

	public static eGPSDisplaySetting GPSDisplaySetting
	{
		get
		{
			return _gpsDisplaySetting;
		}
		set
		{
			_gpsDisplaySetting = value;
			AppState.SetGPSDisplaySetting(value);
		}
	}

	public static TemperatureUnit GetPositionFormat()
	{
		return _positionFormat;
	}

	public static void SetPositionFormat(TemperatureUnit value)
	{
		_positionFormat = value;
		AppState.SetPositionFormat(value);
	}

	public static SpeedUnit GetHeadingFormat()
	{
		return _headingFormat;
	}

	public static void SetHeadingFormat(SpeedUnit value)
	{
		_headingFormat = value;
		AppState.SetHeadingFormat(value);
	}

	public static eLowranceColor GetLowranceColor()
	{
		return eLowranceColor.NOS;
	}

	public static void SetLowranceColor(eLowranceColor colourSetting)
	{
	}

	public static int GetPrecision()
	{
		return _precision;
	}

	public static void SetPrecision(int value)
	{
		_precision = value;
	}

	public static eDistanceUnitsSetting DistanceUnitsSetting
	{
		get
		{
			return _distanceUnitsSetting;
		}
		set
		{
			_distanceUnitsSetting = value;
			AppState.SetDistanceUnitsSetting(value);
		}
	}

	public static eDepthUnitsSetting DepthUnitsSetting
	{
		get
		{
			return _depthUnitsSetting;
		}
		set
		{
			_depthUnitsSetting = value;
			AppState.SetDepthUnitsSetting(value);
		}
	}

	/// <summary>
	/// An empty id falls back to the local time zone. A null id is not equal to string.Empty, so it
	/// is passed to FindSystemTimeZoneById, which throws. An unknown id also throws from that call,
	/// and the exception reaches the caller.
	/// </summary>
	public static TimeZoneInfo GetTimeZone()
	{
		TimeZoneInfo timeZoneInfo = null;
		string timeZone = GetTimeZoneId();
		if (timeZone != string.Empty)
		{
			timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(timeZone);
		}
		// FindSystemTimeZoneById does not return null, so this branch is reached only for an empty
		// id.
		if (timeZoneInfo == null)
		{
			timeZoneInfo = TimeZoneInfo.Local;
		}
		return timeZoneInfo;
	}

	public static string GetTimeZoneId()
	{
		return _timeZoneId;
	}

	/// <summary>
	/// Only the id is stored; GetTimeZone resolves it again on each call.
	/// </summary>
	public static void SetTimeZoneId(string value)
	{
		_timeZoneId = value;
		AppState.SetTimeZone(value);
	}

	public static BackgroundMapDirectoryCollection GetBackgroundMapDirectories()
	{
		return _backgroundMapDirectories;
	}

	public static void SetBackgroundMapDirectories(BackgroundMapDirectoryCollection value)
	{
		_backgroundMapDirectories = value;
		AppState.SetRecentMapDirectories(value);
	}

	public static bool ShowBackgroundMap
	{
		get
		{
			return _showBackgroundMap;
		}
		// AppState is written only when the value actually changes, so setting the same value
		// again costs nothing.
		set
		{
			if (value != _showBackgroundMap)
			{
				_showBackgroundMap = value;
				AppState.SetShowMap(value);
			}
		}
	}

	public static bool GetSerialFlag()
	{
		return AppState.GetSerialFlag();
	}

	public static void SetSerialFlag(bool value)
	{
		AppState.SetSerialFlag(value);
	}

	/// <summary>
	/// Serial port choices are read from and written to AppState on every call, with no cached copy
	/// here.
	/// </summary>
	public static SerialPortInfo GetPrimarySerialPort()
	{
		return AppState.GetPrimarySerialPort();
	}

	public static void SetPrimarySerialPort(SerialPortInfo value)
	{
		AppState.SetPrimarySerialPort(value);
	}

	public static SerialPortInfo GetSecondarySerialPort()
	{
		return AppState.GetSecondarySerialPort();
	}

	public static void SetSecondarySerialPort(SerialPortInfo value)
	{
		AppState.SetSecondarySerialPort(value);
	}

	/// <summary>
	/// Depth and speed offsets pass straight through to AppState.
	/// </summary>
	public static double GetDepthOffset()
	{
		return AppState.GetDepthOffset();
	}

	public static void SetDepthOffset(double value)
	{
		AppState.SetDepthOffset(value);
	}

	public static double GetSpeedOffset()
	{
		return AppState.GetSpeedOffset();
	}

	public static void SetSpeedOffset(double value)
	{
		AppState.SetSpeedOffset(value);
	}

	public static bool GetAutoConnect()
	{
		return AppState.GetAutoConnect();
	}

	public static void SetAutoConnect(bool value)
	{
		AppState.SetAutoConnect(value);
	}
}
