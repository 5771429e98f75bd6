/*
 * Builds GPU geometry for a scrolling sonar track. Each update picks the samples that overlap the
 * visible time window ending at the viewer position and splits each sample into its segments. It
 * emits one four-corner echo per segment, with time on x and range on y, both normalised to the
 * -1..1 span. The echoes go through SonarGeometryBuilder and the resulting vertex and index arrays
 * are uploaded to the renderer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LorroZo.Core;

internal sealed class SonarSweepRenderer : SonarTrackRendererBase
{
    internal SonarSweepRenderer(SonarTrackControl control, SonarChannelViewModel channel) : base(control, channel, 1024, 512)
    {
    }

    protected override float GetGainValue()
    {
        // Divides the pixel width by frameIntervalMs × Width_ms / 1000. For example, 1024 pixels
        // with 20 and 2000 gives 1024 / 40 = 25.6.
        return (float)(pixelWidth / (frameIntervalMs * trackInfo.Width_ms / 1000d));
    }

    protected override IRectProvider CreateOverlay(Rect selectedRange)
    {
        // The overlay bounds span the sample set's time offsets horizontally and its range
        // vertically, and they are mapped onto the selected range.
        return new BoundsTransform(new Rect(new Point(trackChannel.GetSampleSet().GetMinOffset(), trackChannel.GetSampleSet().GetMinimumRange()), new Point(trackChannel.GetSampleSet().GetMaxOffset(), trackChannel.GetSampleSet().MaxRange)), selectedRange);
    }

    protected override void update_vessel()
    {
        // The visible window is the Width_ms milliseconds ending at the viewer position, rounded
        // to whole milliseconds.
        int minTime = (int)Math.Round(trackInfo.SonarViewerViewModel.Position - trackInfo.Width_ms);
        int maxTime = (int)Math.Round(trackInfo.SonarViewerViewModel.Position);

        List<SonarEcho> echoes = new List<SonarEcho>();

        // Keeps any sample that overlaps the window, even partly.
        foreach (SonarSample sample in trackChannel.GetPoints().Where(s => s.StartTime < maxTime && s.EndTime > minTime))
        {
            int textureIndex;
            float textureBottom, textureRight;
            // Gives the texture index and the sample's right and bottom extents within that
            // texture, which scale the texture coordinates below.
            trackDataSet.TryGetSlot(sample, out textureBottom, out textureRight, out textureIndex);
            float absoluteRange = (float)Math.Abs(sample.MaxRange);

            for (int i = 0; i < sample.Segments.Count; i++)
            {
                int startColumn = sample.Segments[i].Item1;
                int startTime = sample.Segments[i].Item2;
                int endColumn = sample.RecordCount;
                int endTime = sample.EndTime;
                // Each segment runs to the next segment's start column and time. The last one runs
                // to the sample's record count and end time.
                if (i < sample.Segments.Count - 1)
                {
                    endColumn = sample.Segments[i + 1].Item1;
                    endTime = sample.Segments[i + 1].Item2;
                }

                float startSeconds = startTime / 1000f;
                float endSeconds = endTime / 1000f;
                // The column fraction is scaled by textureRight. For example, column 256 of 1024
                // records with textureRight 0.5 gives 0.125.
                float startU = (float)startColumn / sample.RecordCount * textureRight;
                float endU = (float)endColumn / sample.RecordCount * textureRight;

                // Corners run start/min range, end/min range, end/max range, start/max range. The
                // min-range edge gets texture v 0 and the max-range edge gets textureBottom. Every
                // echo here is tagged Port.
                echoes.Add(new SonarEcho(textureIndex, startSeconds, ePortStarboard.Port,
                    new VertexData2(NormaliseTime(startTime), NormaliseRange(sample.MinRange), 0f, 0f, startU, textureIndex, startSeconds, (float)sample.MinRange, absoluteRange),
                    new VertexData2(NormaliseTime(endTime), NormaliseRange(sample.MinRange), 0f, 0f, endU, textureIndex, endSeconds, (float)sample.MinRange, absoluteRange),
                    new VertexData2(NormaliseTime(endTime), NormaliseRange(sample.MaxRange), 0f, textureBottom, endU, textureIndex, endSeconds, (float)sample.MinRange, absoluteRange),
                    new VertexData2(NormaliseTime(startTime), NormaliseRange(sample.MaxRange), 0f, textureBottom, startU, textureIndex, startSeconds, (float)sample.MinRange, absoluteRange)));
            }
        }

        List<VertexData2> vertices;
        List<uint> indices;
        SonarGeometryBuilder.Build(echoes, out vertices, out indices);
        sonarRenderer.UploadGeometry(vertices.ToArray(), indices.ToArray());
    }

    private float NormaliseTime(int time)
    {
        // Maps a time to -1..1. The minimum offset gives -1 and the minimum plus the span gives 1.
        return (float)((double)(time - trackChannel.GetSampleSet().GetMinOffset()) / trackChannel.GetSampleSet().GetOffsetSpan()) * 2f - 1f;
    }

    private float NormaliseRange(double range)
    {
        // Maps range to -1..1 and then negates it, so the minimum range gives +1 and the minimum
        // plus the data length gives -1.
        return (float)((range - trackChannel.GetSampleSet().GetMinimumRange()) / trackChannel.GetSampleSet().GetSonarDataLength() * 2d - 1d) * -1f;
    }
}
