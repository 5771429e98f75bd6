/*
 * Wraps one sonar file and its depth track for display, keeping only the sidescan port and
 * starboard channels. Rebuild turns each channel's points into segments in a SegmentBuilder and
 * recomputes the overall extent and maximum range from them. BuildSegments then projects the
 * segments that overlap a given area and passes them to MeshBuilder for triangles. The enabled
 * flag and offset reach the segments only through the next Rebuild.
 */
using LorroZo.Core;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

public sealed class SonarTrackModel
{
    private List<eSonarChannel> channels;
    private readonly SonarFile sonarFile;
    private readonly GPSDepthTrack track;
    private int offset;
    private GeographicExtent extent;
    private SegmentBuilder mosaic;
    /// <summary>
    /// Track the earliest start and latest end time across added channels; starting from the
    /// opposite extremes lets the first channel set both.
    /// </summary>
    private int minimumTarget = int.MaxValue;
    private int maximumTarget = int.MinValue;
    private bool enabled = true;

    public SonarTrackModel(GPSDepthTrack track, SonarFile sonarFile)
    {
        this.track = track;
        this.sonarFile = sonarFile;
        foreach (var pair in GetDataSet().GetChannels())
        {
            if (pair.Key != eSonarChannel.SidescanPort && pair.Key != eSonarChannel.SidescanStarboard)
                continue;
            var val = pair.Value;
            AddChannel(pair.Key, val.StartTimeMS, val.EndTimeMS);
        }
        Rebuild();
    }

    public List<eSonarChannel> Channels => channels ?? (channels = new List<eSonarChannel>());

    public SonarFile GetDataSet()
    {
        return sonarFile;
    }

    public GPSDepthTrack Track => track;

    public bool GetEnabled() => enabled;

    public void SetEnabled(bool value) => enabled = value;

    public int GetOffset() => offset;

    public void SetOffset(int value) => offset = value;

    public double MaxRange { get; private set; }

    public GeographicExtent GetExtent() => extent;

    public void AddChannel(eSonarChannel channel, int min, int max)
    {
        // A channel already present is ignored, so its times don't widen the range again.
        if (Channels.Contains(channel))
            return;
        Channels.Add(channel);
        minimumTarget = Math.Min(minimumTarget, min);
        maximumTarget = Math.Max(maximumTarget, max);
    }

    public SegmentBuilder GetMosaic() => mosaic;

    private void SetMosaic(SegmentBuilder value) => mosaic = value;

    public GeographicExtent GetExtentForRange(int startTime, int endTime)
    {
        // Keeps segments whose time span touches the window, ends included: for 1000 to 2000, a
        // segment from 1800 to 2500 counts and one from 2001 to 3000 does not.
        return new CompositeGeographicExtent(
            GetMosaic().GetSegments().Where(x => x.StartTime <= endTime && !(x.EndTime < startTime))).Extent;
    }

    public void Rebuild()
    {
        // The builder is created on first use and cleared afterwards, so repeated rebuilds replace
        // segments instead of adding to them.
        if (GetMosaic() == null)
            SetMosaic(new SegmentBuilder());
        else
            GetMosaic().ClearSegments();

        foreach (var channel in Channels)
            GetMosaic().BuildSegments(GetDataSet().GetChannels()[channel].GetPoints(),
                GetDataSet().GetSecondaryData().GetHeightMap(), GetEnabled(), GetOffset());
        extent = new CompositeGeographicExtent(GetMosaic()?.GetSegments()).Extent;
        MaxRange = GetMosaic().MaxRange;
    }

    public float[] GetDepthSamples()
    {
        var depthData = GetDataSet().GetSecondaryData();
        var heightMap = depthData.GetHeightMap();
        List<float> result = new List<float>();
        // One sample every 200 ms from the start, end excluded, each depth divided by 100: start 0
        // and end 1000 give samples at 0, 200, 400, 600 and 800.
        var interval = 200d;
        for (double t = depthData.StartTimeMS; t < depthData.EndTimeMS; t += interval)
        {
            result.Add((float)heightMap.GetDepthAt((int)t) / 100f);
        }
        return result.ToArray();
    }

    public List<Tuple<int, Tuple<int, int>>> BuildSegments(ProjectedLayout layout,
        out Vertex[] vertices, out uint[] indices, GeographicExtent overlap)
    {
        if (overlap == null)
            overlap = GeographicExtent.WholeWorld;
        List<TrackSegment> result = new List<TrackSegment>();
        // Corners come from the whole track's extent rather than the overlap area, so normalized
        // positions stay the same whatever area is requested.
        WebMercatorHelper.ExtentToCorners(extent, out var corner1, out var corner2);
        Stopwatch s = new Stopwatch();
        s.Start();
        foreach (var segment in GetMosaic().GetSegments().Where(x => x.Extent.Overlaps(overlap)))
        {
            var p0 = WebMercatorHelper.ToNormalizedPoint(corner1, corner2, segment.GetPoints()[0]);
            var p1 = WebMercatorHelper.ToNormalizedPoint(corner1, corner2, segment.GetPoints()[1]);
            var p2 = WebMercatorHelper.ToNormalizedPoint(corner1, corner2, segment.GetPoints()[2]);
            var p3 = WebMercatorHelper.ToNormalizedPoint(corner1, corner2, segment.GetPoints()[3]);
            layout.GetTextureBounds(this, segment, out float v0, out float v1, out float u0, out float u1,
                out int textureIndex, out int stripIndex);
            // Times go from milliseconds to seconds; points 0 and 3 carry the start time and
            // points 1 and 2 the end time, with u0 on points 0 and 1 and u1 on points 2 and 3.
            var startTime = segment.StartTime / 1000f;
            var endTime = segment.EndTime / 1000f;
            result.Add(new TrackSegment(textureIndex, startTime, segment.PortStarboard,
                new Vertex((float)p0.X, (float)p0.Y, 0f, u0, v0, textureIndex, startTime, (float)segment.GetRadius(), 0f, 0f, segment.PortStarboard),
                new Vertex((float)p1.X, (float)p1.Y, 0f, u0, v1, textureIndex, endTime, (float)segment.GetRadius(), 0f, 0f, segment.PortStarboard),
                new Vertex((float)p2.X, (float)p2.Y, 0f, u1, v1, textureIndex, endTime, (float)segment.GetRadius(), 0f, 1f, segment.PortStarboard),
                new Vertex((float)p3.X, (float)p3.Y, 0f, u1, v0, textureIndex, startTime, (float)segment.GetRadius(), 0f, 1f, segment.PortStarboard),
                stripIndex));
        }
        return MeshBuilder.BuildStrips(result, out vertices, out indices);
    }
}
