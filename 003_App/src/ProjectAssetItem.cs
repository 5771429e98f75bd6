using System.Linq;
using LorroZo.UserControls;

public sealed class ProjectAssetItem : AssetItem
{
    /// <summary>
    /// Deletes the projects of the items from the workspace without asking again; the delete dialog
    /// has asked already. Every item must be a VisualAssetProjectAsset, or Cast throws.
    /// </summary>
    public override void Update()
    {
        WorkspaceManager.Instance.DeleteAssets(Items.Cast<VisualAssetProjectAsset>().Select(asset => asset.Project).Distinct().ToList(), false);
    }
}
