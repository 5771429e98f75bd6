using System.Linq;
using LorroZo.UserControls;

public sealed class TrackAssetItem : AssetItem
{
    /// <summary>
    /// Deletes the tracks of the items from the workspace without asking again; the delete dialog
    /// has asked already. Every item must be a VisualAssetTrackAsset, or Cast throws.
    /// </summary>
    public override void Update()
    {
        WorkspaceManager.Instance.DeleteAssets(Items.Cast<VisualAssetTrackAsset>().Select(asset => asset.Track).Distinct().ToList(), false);
    }
}
