using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;

/// <summary>
/// Adds imported tide events to a station and writes the station's points to the workspace
/// database; an imported event replaces a stored one at the same time.
/// </summary>
public sealed class TideOffsetUpdate : UndoableAction
{
    public TideOffsetUpdate(TideStation station, List<TideOffsetPoint> points)
    {
        SetExecuteHandler(() =>
        {
            var times = new HashSet<System.DateTimeOffset>(points.Select(p => p.Time));
            station.TidePoints = station.TidePoints.Where(p => !times.Contains(p.Time)).Concat(points).ToList();
            new TideStationRepository(WorkspaceManager.Instance.DB).UpdateTideStation(station);
        });
    }
}
