using System;

/// <summary>
/// What a sonar log tells about its recording as a whole: when it started.
/// </summary>
public sealed class TrackInfo
{
    public DateTimeOffset StartTime { get; set; }
}
