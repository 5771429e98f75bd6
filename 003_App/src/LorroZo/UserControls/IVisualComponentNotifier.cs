/*
 * Declares item-level and collection-level visual component change delegates, and an interface
 * exposing both as settable delegate properties rather than events.
 */
using LorroZo.UserControls;

// ReSharper disable once CheckNamespace
namespace LorroZo.UserControls
{
    public delegate void VisualComponentItemChangedEvent(object sender, AssetListEventArgs args);
    public delegate void VisualComponentsChangedEvent(object sender, AssetsChangedEventArgs args);
}

public interface IVisualComponentEvents
{
    VisualComponentItemChangedEvent VisualComponentItemChangedEvent { get; set; }
    VisualComponentsChangedEvent VisualComponentsChangedEvent { get; set; }
}
