/*
 * Abstract base for a named asset that holds SelectableItem entries, an icon and a delete flag;
 * subclasses implement Update.
 */
using System.Collections.Generic;
using System.Windows.Media;

public abstract class AssetItem
{
    private string assetName;

    public List<SelectableItem> Items;

    protected AssetItem()
    {
        // New assets start out marked for deletion.
        DeleteItem = true;
    }

    public abstract void Update();

    public string GetAssetName()
    {
        return assetName;
    }

    public void SetAssetName(string value)
    {
        assetName = value;
    }

    public string AssetDetails
    {
        get
        {
            // A null Items list gives an empty string. An empty list still yields the count 0, the
            // looked-up text and the name. The second suffix is added only when there is more than
            // one item.
            if (Items != null)
                return Items.Count + StringTable.Lookup(303940793) + GetAssetName() +
                       (Items.Count > 1 ? StringTable.Lookup(303926342) : string.Empty);

            return string.Empty;
        }
    }

    public ImageSource AssetIcon { get; set; }

    public bool DeleteItem { get; set; }
}
