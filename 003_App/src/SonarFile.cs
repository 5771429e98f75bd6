public sealed class SonarFile
{
    private readonly string fullFilename;
    private readonly bool hasSidescan;
    private string name;
    private LorroZo.Models.eWaterType waterType;
    private float waterTemperature;
    private System.TimeZoneInfo timeZone;
    private readonly System.Collections.Generic.Dictionary<LorroZo.Core.eSonarChannel, SounderDataSet> channels;
    private LorroZo.Core.eSonarChannel primaryChannel;
    private LorroZo.Core.eSonarChannel secondaryChannel;

    public SonarFile(string filePath, string fileName, System.DateTimeOffset startTime, System.TimeZoneInfo zone, System.Collections.Generic.Dictionary<LorroZo.Core.eSonarChannel, SounderDataSet> channelData)
    {
        fullFilename = filePath;
        Name = fileName;
        TimeZone = zone;
        channels = channelData;

        // The primary channel prefers Primary, then Secondary, then whatever key
        // enumerates first. If channelData is empty, primaryChannel stays at the enum default.
        if (channelData.ContainsKey(LorroZo.Core.eSonarChannel.Primary))
        {
            SetPrimaryChannel(LorroZo.Core.eSonarChannel.Primary);
        }
        else if (channelData.ContainsKey(LorroZo.Core.eSonarChannel.Secondary))
        {
            SetPrimaryChannel(LorroZo.Core.eSonarChannel.Secondary);
        }
        else if (channelData.Count > 0)
        {
            SetPrimaryChannel(System.Linq.Enumerable.First(channelData.Keys));
        }

        // Sidescan is flagged only when a starboard channel exists. Without one, secondaryChannel
        // keeps its default, and GetSecondaryData may return data for that default key if it is
        // present.
        if (channelData.ContainsKey(LorroZo.Core.eSonarChannel.SidescanStarboard))
        {
            hasSidescan = true;
            SetSecondaryChannel(LorroZo.Core.eSonarChannel.SidescanStarboard);
        }
        else if (channelData.ContainsKey(LorroZo.Core.eSonarChannel.SidescanPort))
        {
            hasSidescan = true;
            SetSecondaryChannel(LorroZo.Core.eSonarChannel.SidescanPort);
        }
    }

    public string FullFilename => fullFilename;

    public bool HasSidescan => hasSidescan;

    public string Name
    {
        get
        {
            return name;
        }

        set
        {
            name = value;
        }
    }

    public LorroZo.Models.eWaterType WaterType
    {
        get
        {
            return waterType;
        }

        private set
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

        private set
        {
            waterTemperature = value;
        }
    }

    public System.TimeZoneInfo TimeZone
    {
        get
        {
            return timeZone;
        }

        private set
        {
            timeZone = value;
        }
    }

    public System.Collections.Generic.Dictionary<LorroZo.Core.eSonarChannel, SounderDataSet> GetChannels()
    {
        return channels;
    }

    public LorroZo.Core.eSonarChannel GetPrimaryChannel()
    {
        return primaryChannel;
    }

    public void SetPrimaryChannel(LorroZo.Core.eSonarChannel channel)
    {
        primaryChannel = channel;
    }

    public LorroZo.Core.eSonarChannel GetSecondaryChannel()
    {
        return secondaryChannel;
    }

    public void SetSecondaryChannel(LorroZo.Core.eSonarChannel channel)
    {
        secondaryChannel = channel;
    }

    /// <summary>
    /// Swaps the two sidescan sides. Each data set is relabelled and rekeyed to the other slot,
    /// and a slot whose partner was missing is removed. Both lookups happen before any write, so
    /// neither value is lost mid-swap. Calling it twice restores the starting layout.
    /// </summary>
    public void NormalizeChannelPair()
    {
        GetChannels().TryGetValue(LorroZo.Core.eSonarChannel.SidescanPort, out SounderDataSet fromSecondary);
        GetChannels().TryGetValue(LorroZo.Core.eSonarChannel.SidescanStarboard, out SounderDataSet fromPrimary);

        fromSecondary?.SetChannel(LorroZo.Core.eSonarChannel.SidescanStarboard);
        fromPrimary?.SetChannel(LorroZo.Core.eSonarChannel.SidescanPort);

        if (fromSecondary != null)
        {
            GetChannels()[LorroZo.Core.eSonarChannel.SidescanStarboard] = fromSecondary;
        }
        else if (GetChannels().ContainsKey(LorroZo.Core.eSonarChannel.SidescanStarboard))
        {
            GetChannels().Remove(LorroZo.Core.eSonarChannel.SidescanStarboard);
        }

        if (fromPrimary != null)
        {
            GetChannels()[LorroZo.Core.eSonarChannel.SidescanPort] = fromPrimary;
        }
        else if (GetChannels().ContainsKey(LorroZo.Core.eSonarChannel.SidescanPort))
        {
            GetChannels().Remove(LorroZo.Core.eSonarChannel.SidescanPort);
        }
    }

    /// <summary>
    /// Returns null when the chosen channel has no entry.
    /// </summary>
    public SounderDataSet GetSecondaryData()
    {
        SounderDataSet data = null;
        GetChannels()?.TryGetValue(GetSecondaryChannel(), out data);
        return data;
    }

    public SounderDataSet GetPrimaryData()
    {
        SounderDataSet data = null;
        GetChannels()?.TryGetValue(GetPrimaryChannel(), out data);
        return data;
    }

    public string ToSummary()
    {
        System.Text.StringBuilder summary = new System.Text.StringBuilder();
        summary.AppendLine("Scan file has the following sonar data: " + Name);
        foreach (System.Collections.Generic.KeyValuePair<LorroZo.Core.eSonarChannel, SounderDataSet> item in GetChannels())
        {
            // This counts segments as pings, points as navigation messages and depth tuples as
            // attitude records.
            summary.AppendLine(string.Format("\tChannel \"{0}\" has {1} pings, {2} navigation messages, and {3} attitude records", item.Key, item.Value.GetSegments().Count, item.Value.GetPoints().Count, item.Value.GetDepthTuples().Count));
        }

        return summary.ToString();
    }
}
