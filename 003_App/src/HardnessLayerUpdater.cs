using System;

/// <summary>
/// Keeps a hardness layer's filter, contrast, brightness and depth compensation in the workspace:
/// the action writes the layer's current settings to its row.
/// </summary>
public sealed class HardnessLayerUpdater
{
    private readonly HardnessLayer layer;

    public HardnessLayerUpdater(HardnessLayer layer)
    {
        this.layer = layer;
    }

    public Action CreateUpdateAction()
    {
        return () => new HardnessLayerRepository(WorkspaceManager.Instance.DB).UpdateSettings(layer);
    }
}
