// Stand-in for DevComponents.WpfDock.eDockVisualStyle: the App passes a style only by its number.
namespace DevComponents.WpfDock
{
    public enum eDockVisualStyle
    {
    }
}
