/*
 * Subclass of MapDataException whose constructor passes the fixed text "Test Zone" to its base.
 */
using LorroZo.Models;
using Views;

public sealed class WorkspaceRootNode : MapDataException
{
    public WorkspaceRootNode()
        : base("Test Zone")
    {
    }
}
