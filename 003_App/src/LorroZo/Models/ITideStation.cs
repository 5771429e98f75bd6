/*
 * Declares a source of tide offset points for a time range, with its change notification held as a
 * settable delegate property.
 */
using System;
using System.Collections.Generic;
using LorroZo.Models;

namespace LorroZo.Models
{
    public delegate void TidePointsChangedEvent(object sender,EventArgs args);
}

public interface ITideProvider
{
    TidePointsChangedEvent TidePointsChangedEvent { get; set; }
    List<TideOffsetPoint> GetTidePoints(DateTimeOffset StartTime, DateTimeOffset EndTime, bool applyAdjustmentsAndOffsets);
}
