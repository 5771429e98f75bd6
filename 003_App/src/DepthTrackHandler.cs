/*
 * Pairs a GPS depth track with a callback that takes that track and a sonar file.
 */
using System;
using LorroZo.Models;

internal sealed class DepthTrackHandler
{
    public GPSDepthTrack track;
    public Action<GPSDepthTrack, SonarFile> action;

    public DepthTrackHandler(GPSDepthTrack track, Action<GPSDepthTrack, SonarFile> action)
    {
        this.track = track;
        this.action = action;
    }
}
