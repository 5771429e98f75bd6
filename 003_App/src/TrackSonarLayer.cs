/*
 * Draws one sonar channel of a track as quads for the time window that ends at the viewer
 * position. Construction loads the renderer's palette and a depth-based gain curve when the
 * channel has render parameters. Each update_vessel call selects the samples that overlap the
 * window and turns every segment of each sidescan sample into one quad through
 * ConstructRectanglesFromGPSData. It then builds vertex and index arrays and uploads them. Vertex
 * positions are mapped into -1..1 against the sample set's offset and range extents.
 */
using System;
using LorroZo.Core;
using System.Linq;
using System.Windows;
using System.Collections.Generic;

internal sealed class TrackSonarLayer : SonarTrackRendererBase
{
    internal TrackSonarLayer(SonarTrackControl host, SonarChannelViewModel channelModel) : base(host, channelModel, 2056, 512)
    {
        // Without render parameters, neither the palette nor the gain curve is loaded here.
        if (channelModel.TrackChannel.GetRenderParams() != null)
        {
            sonarRenderer.InitializePalette(channelModel.TrackChannel.GetRenderParams());
            InitializeHardnessValues(channelModel.TrackChannel, sonarRenderer);
        }
    }

    private void InitializeHardnessValues(SounderDataSet tc, SonarImageRenderer bp)
    {
        var hf = tc.GetHeightMap();
        // The step is one eight-thousandth of the span but never below 500 ms, which caps the
        // curve near 8001 points. A 10,000,000 ms track samples every 1250 ms, while a 1,000,000
        // ms track gives 125, which is raised to 500.
        int inc = Math.Max(500, (tc.EndTimeMS - tc.StartTimeMS)/8000);
        List<float> vals = new List<float>();
        // Both ends are inclusive, and if EndTimeMS is before StartTimeMS the loop never runs and
        // an empty curve is loaded.
        for (int ts = tc.StartTimeMS; ts <= tc.EndTimeMS; ts += inc)
        {
            // Each height-map depth is divided by 100 before it goes into the gain curve.
            vals.Add((float)hf.GetDepthAt(ts) / 100f);
        }
        bp.LoadGainCurve(vals.ToArray());
    }

    protected override float GetGainValue()
    {
        // Pixels per second of the displayed width, doubled: pixelHeight 512, frameIntervalMs 100
        // and Width_ms 5000 give 512 / 500 * 2 = 2.048. Because the division is in double, a zero
        // interval or width gives infinity or NaN instead of throwing.
        return (float)(pixelHeight / (frameIntervalMs * trackInfo.Width_ms / 1000d) * 2d);
    }

    protected override void ApplyImageAdjustments()
    {
        // AGInfluence exists only on SonarChannelViewModel, so trackInfo is cast to read it.
        sonarRenderer.ApplyGainParams(trackInfo.Brightness, trackInfo.Contrast, (trackInfo as Views.SonarChannelViewModel).AGInfluence, trackInfo.Sharpen);
    }

    protected override IRectProvider CreateOverlay(Rect r)
    {
        // Maps the box from (min offset, minimum range) to (max offset, MaxRange) onto r.
        return new ViewportTransform2(new Rect(new Point(trackChannel.GetSampleSet().GetMinOffset(), trackChannel.GetSampleSet().GetMinimumRange()), new Point(trackChannel.GetSampleSet().GetMaxOffset(), trackChannel.GetSampleSet().MaxRange)), r);
    }

    protected override void update_vessel()
    {
        // The window is Width_ms wide and ends at the current position: position 60,000 with width
        // 5,000 gives 55,000..60,000.
        var selectedTimeMin = (int)Math.Round(trackInfo.SonarViewerViewModel.Position - trackInfo.Width_ms);
        var selectedTimeMax = (int)Math.Round(trackInfo.SonarViewerViewModel.Position);
        List<SonarEcho> gpsData = new List<SonarEcho>();
        // Strict comparisons skip a sample that only touches the window, such as one that ends
        // exactly at its start.
        foreach (var b in trackChannel.GetPoints().Where(a=>a.StartTime<selectedTimeMax && a.EndTime> selectedTimeMin))
        {
            gpsData.AddRange(ConstructRectanglesFromGPSData(b));
        }
        List<VertexData2> rigidVertices;
        List<uint> indices;
        // Geometry is rebuilt from all selected quads on every call.
        SonarGeometryBuilder.Build(gpsData, out rigidVertices, out indices);
        sonarRenderer.UploadGeometry(rigidVertices.ToArray(), indices.ToArray());
    }

    private List<SonarEcho> ConstructRectanglesFromGPSData(SonarSample gpsTrack)
    {
        // With no data set there is no slot information, so no quads are made.
        if (trackDataSet == null)
            return new List<SonarEcho>();
        float minRange0, maxRange;
        int gpsRange;
        trackDataSet.TryGetSlot(gpsTrack, out minRange0, out maxRange, out gpsRange);
        // The larger absolute range is passed to every vertex: MinRange -30 and MaxRange 20 give
        // 30.
        var absDepthTrackMax = (float)Math.Max(Math.Abs(gpsTrack.MaxRange), Math.Abs(gpsTrack.MinRange));
        var intensityPolygonList = new List<SonarEcho>();
        for (int index = 0; index < gpsTrack.Segments.Count; index++)
        {
            // A segment runs from its own record index and time to the next segment's, and the
            // last one runs to RecordCount and the sample's EndTime.
            int initialDepth = gpsTrack.Segments[index].Item1, minGpsVal = gpsTrack.Segments[index].Item2, finalDepth = gpsTrack.RecordCount, maxGpsVal = gpsTrack.EndTime;
            if (index < gpsTrack.Segments.Count - 1)
            {
                finalDepth = gpsTrack.Segments[index + 1].Item1;
                maxGpsVal = gpsTrack.Segments[index + 1].Item2;
            }
            float minLocation = minGpsVal/1000f;
            float maxLocation = maxGpsVal/1000f;
            // The record index as a fraction of the sample, scaled by maxRange: index 100 of 400
            // records with maxRange 50 gives 12.5.
            float toBottom = initialDepth/(float)gpsTrack.RecordCount*maxRange;
            float toBottomMax = finalDepth/(float)gpsTrack.RecordCount*maxRange;
            // Only the two sidescan channels produce quads; any other channel adds nothing.
            switch (gpsTrack.Channel)
            {
                case eSonarChannel.SidescanPort:
                    // The corners are the MinRange and MaxRange edges at the segment's end time,
                    // then at its start time, and on port the MinRange corners carry minRange0 in
                    // the fourth value.
                    intensityPolygonList.Add(new SonarEcho(gpsRange, minLocation, ePortStarboard.Port,
                        new VertexData2(NormalizedPortLocation(gpsTrack.MinRange), NormalizedStarboardLocation(maxGpsVal), 0f, minRange0, toBottomMax, gpsRange, maxLocation, absDepthTrackMax, 0f),
                        new VertexData2(NormalizedPortLocation(gpsTrack.MaxRange), NormalizedStarboardLocation(maxGpsVal), 0f, 0f, toBottomMax, gpsRange, maxLocation, absDepthTrackMax, 0f),
                        new VertexData2(NormalizedPortLocation(gpsTrack.MaxRange), NormalizedStarboardLocation(minGpsVal), 0f, 0f, toBottom, gpsRange, minLocation, absDepthTrackMax, 0f),
                        new VertexData2(NormalizedPortLocation(gpsTrack.MinRange), NormalizedStarboardLocation(minGpsVal), 0f, minRange0, toBottom, gpsRange, minLocation, absDepthTrackMax, 0f)));
                    break;
                case eSonarChannel.SidescanStarboard:
                    // The corners match port, but minRange0 moves to the MaxRange corners and the
                    // MinRange corners get zero.
                    intensityPolygonList.Add(new SonarEcho(gpsRange, minLocation, ePortStarboard.Port,
                        new VertexData2(NormalizedPortLocation(gpsTrack.MinRange), NormalizedStarboardLocation(maxGpsVal), 0f, 0f, toBottomMax, gpsRange, maxLocation, absDepthTrackMax, 0f),
                        new VertexData2(NormalizedPortLocation(gpsTrack.MaxRange), NormalizedStarboardLocation(maxGpsVal), 0f, minRange0, toBottomMax, gpsRange, maxLocation, absDepthTrackMax, 0f),
                        new VertexData2(NormalizedPortLocation(gpsTrack.MaxRange), NormalizedStarboardLocation(minGpsVal), 0f, minRange0, toBottom, gpsRange, minLocation, absDepthTrackMax, 0f),
                        new VertexData2(NormalizedPortLocation(gpsTrack.MinRange), NormalizedStarboardLocation(minGpsVal), 0f, 0f, toBottom, gpsRange, minLocation, absDepthTrackMax, 0f)));
                    break;
            }
        }
        return intensityPolygonList;
    }

    private float NormalizedStarboardLocation(int units)
    {
        // Maps a value to -1..1 across the offset span: with min offset 0 and span 1000, the value
        // 250 gives -0.5. Segment times are passed in here.
        return (float)((double)(units - trackChannel.GetSampleSet().GetMinOffset()) / (double)trackChannel.GetSampleSet().GetOffsetSpan()) * 2f - 1f;
    }

    private float NormalizedPortLocation(double units)
    {
        // Maps a range to -1..1 from the minimum range over the sonar data length: with minimum
        // -30 and length 60, the value 0 gives 0.
        return (float)((units - trackChannel.GetSampleSet().GetMinimumRange()) / trackChannel.GetSampleSet().GetSonarDataLength() * 2d - 1d);
    }
}
