using LorroZo.Models;

public sealed class RenameMapCommand : UndoableAction
{
    public RenameMapCommand(UserMap map, string name)
    {
        // The name is assigned before UpdateName, which reads it from the map.
        SetExecuteHandler(() =>
        {
            map.Name = name;
            new MapRepository(WorkspaceManager.Instance.DB).UpdateName(map);
        });
    }
}
