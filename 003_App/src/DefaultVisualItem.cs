/// <summary>
/// Exception derived from MapDataException that always passes one fixed message to its base.
/// </summary>
public sealed class DefaultVisualItem : MapDataException
{
    public DefaultVisualItem() : base("VisualAssetCollectionAssetViewModelDataRogpertyChanged")
    {
    }
}
