// A plain stand-in for the reader of a sonar device's log: no source defines that format or writes
// such a file, so nothing is decoded here. The constructor throws; the members are only those its
// callers use.
using System;
using System.Collections.Generic;
using LorroZo.Core;

public sealed class SonarFileReader2
{
    public SonarFileReader2(string path, bool flag)
    {
        throw new NotSupportedException("the sonar log format is defined nowhere in the sources");
    }

    public List<ChannelEntry> GetChannels()
    {
        throw new NotSupportedException();
    }

    public List<DepthSample> ReadDepthSamples(long index)
    {
        throw new NotSupportedException();
    }

    public List<SonarSample> ReadSonarSamples(long index, eSonarChannel channel)
    {
        throw new NotSupportedException();
    }

    public List<Tuple<int, float>> ReadReadings(long index)
    {
        throw new NotSupportedException();
    }

    public ColourLookupTable ReadColourTable(long index)
    {
        throw new NotSupportedException();
    }

    public TrackInfo ReadTrackInfo()
    {
        throw new NotSupportedException();
    }

    public List<SonarFileInfo> ReadSonarFiles()
    {
        throw new NotSupportedException();
    }

    public List<byte[]> ReadChannelTiles(eSonarChannel channel, out int width, out int length, out int height)
    {
        throw new NotSupportedException();
    }

    public sealed class ChannelEntry
    {
        public long Index { get; set; }

        public eSonarChannel Channel { get; set; }

        public int Info { get; set; }
    }
}
