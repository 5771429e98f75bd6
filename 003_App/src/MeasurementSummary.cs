/*
 * Holds depth statistics and a timestamp for one measurement; every depth starts at -999 and the
 * time at null until set.
 */
using System;

public sealed class MeasurementSummary
{
    public double minDepth;
    public double maxDepth;
    public double meanDepth;
    public double startDepth;
    public double endDepth;
    public DateTimeOffset? measuredAt;

    public MeasurementSummary()
    {
        minDepth = -999d;
        maxDepth = -999d;
        meanDepth = -999d;
        startDepth = -999d;
        endDepth = -999d;
        measuredAt = null;
    }
}
