/*
 * Supplies tide points between two times, optionally filtered, and has a settable change event.
 */
using System;
using System.Collections.Generic;

namespace LorroZo.Models
{
    public interface ITideInfo
    {
        List<TideOffsetPoint> GetTidePoints(DateTimeOffset start, DateTimeOffset end, bool filter);
        TidePointsChangedEvent TidePointsChangedEvent { get; set; }
    }
}
