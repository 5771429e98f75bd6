using System.Windows.Controls;
using System.Windows.Data;

/// <summary>
/// The header of one asset tab of the waypoint editor: the tab's icon and text, bound to the
/// TabHeaderImageSource and TabHeaderText of the tab view model set as DataContext.
/// </summary>
public sealed class WaypointAssetTabHeader : UserControl
{
    public WaypointAssetTabHeader()
    {
        var icon = new Image { Width = 16, Height = 16, Margin = new System.Windows.Thickness(0, 0, 4, 0) };
        icon.SetBinding(Image.SourceProperty, new Binding("TabHeaderImageSource"));
        var text = new TextBlock();
        text.SetBinding(TextBlock.TextProperty, new Binding("TabHeaderText"));
        var panel = new StackPanel { Orientation = Orientation.Horizontal };
        panel.Children.Add(icon);
        panel.Children.Add(text);
        Content = panel;
    }
}
