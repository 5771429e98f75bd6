public sealed class SounderSettingsSnapshot
{
    private int id;
    private float transducerForwardAftCm;
    private float transducerPortStarboardCm;
    private System.DateTimeOffset timestamp;
    private string sourceName;
    private string appVersion;
    /// <summary>
    /// Defaults used when a snapshot is made empty: fresh water at 15 degrees.
    /// </summary>
    private LorroZo.Models.eWaterType waterType = LorroZo.Models.eWaterType.Fresh;
    private float waterTemperature = 15;
    private float soundSpeed;
    private int trackpointInterval;
    private bool useHeadings;

    public SounderSettingsSnapshot()
    {
    }

    /// <summary>
    /// Captures a profile's sounder settings at this moment. Sound speed is derived from the
    /// profile's temperature and water type, so WaterTemperature and WaterType must be set before
    /// it. The app version comes from the entry assembly.
    /// </summary>
    public SounderSettingsSnapshot(LorroZo.Models.GPSSounderProfile profile)
    {
        SetTransducerForwardAftCm((float)profile.TransducerForwardAftCM);
        SetTransducerPortStarboardCm((float)profile.TransducerPortStarboardCM);
        SetTimestamp(System.DateTimeOffset.Now);

        SetAppVersion(System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());

        WaterType = profile.WaterType;
        WaterTemperature = (float)profile.WaterTemperature;
        SetSoundSpeed((float)SoundSpeedSource.CalculateSoundSpeed(WaterTemperature, WaterType));
        SetTrackpointInterval(profile.TrackpointTimeSpacing);
        SetUseHeadings(profile.UseHeadings);
    }

    public LorroZo.Models.GPSSounderProfile ToProfile()
    {
        return new LorroZo.Models.GPSSounderProfile
        {
            TransducerForwardAftCM = GetTransducerForwardAftCm(),
            TransducerPortStarboardCM = GetTransducerPortStarboardCm(),
            WaterType = WaterType,
            WaterTemperature = WaterTemperature,
            TrackpointTimeSpacing = GetTrackpointInterval(),
            UseRegularTrackpointInterval = GetTrackpointInterval() != 0,
            UseHeadings = GetUseHeadings()
        };
    }

    public int Id
    {
        get
        {
            return id;
        }

        set
        {
            id = value;
        }
    }

    public float GetTransducerForwardAftCm()
    {
        return transducerForwardAftCm;
    }

    public void SetTransducerForwardAftCm(float value)
    {
        transducerForwardAftCm = value;
    }

    public float GetTransducerPortStarboardCm()
    {
        return transducerPortStarboardCm;
    }

    public void SetTransducerPortStarboardCm(float value)
    {
        transducerPortStarboardCm = value;
    }

    public System.DateTimeOffset GetTimestamp()
    {
        return timestamp;
    }

    public void SetTimestamp(System.DateTimeOffset value)
    {
        timestamp = value;
    }

    public string GetSourceName()
    {
        return sourceName;
    }

    public void SetSourceName(string value)
    {
        sourceName = value;
    }

    public string GetAppVersion()
    {
        return appVersion;
    }

    public void SetAppVersion(string value)
    {
        appVersion = value;
    }

    public LorroZo.Models.eWaterType WaterType
    {
        get
        {
            return waterType;
        }

        set
        {
            waterType = value;
        }
    }

    public float WaterTemperature
    {
        get
        {
            return waterTemperature;
        }

        set
        {
            waterTemperature = value;
        }
    }

    public float GetSoundSpeed()
    {
        return soundSpeed;
    }

    public void SetSoundSpeed(float value)
    {
        soundSpeed = value;
    }

    public int GetTrackpointInterval()
    {
        return trackpointInterval;
    }

    public void SetTrackpointInterval(int value)
    {
        trackpointInterval = value;
    }

    public bool GetUseHeadings()
    {
        return useHeadings;
    }

    public void SetUseHeadings(bool value)
    {
        useHeadings = value;
    }
}
