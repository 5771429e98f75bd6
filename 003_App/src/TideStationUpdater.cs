using LorroZo.Models;

/// <summary>
/// Writes a stored station's name, time zone and points to the workspace database as they stand.
/// </summary>
public sealed class TideStationUpdater : UndoableAction
{
    public TideStationUpdater(TideStation station)
    {
        SetExecuteHandler(() => new TideStationRepository(WorkspaceManager.Instance.DB).UpdateTideStation(station));
    }
}
