using System.Windows.Controls;
using System.Windows.Data;

/// <summary>
/// Edits the water level offset of its WaterLevelOffsetViewModel: a box for the value and the
/// depth unit beside it.
/// </summary>
public sealed class TrackEditorView : UserControl
{
    public TrackEditorView()
    {
        var value = new TextBox { MinWidth = 50d };
        value.SetBinding(TextBox.TextProperty, new Binding("Depth") { UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
        var unit = new TextBlock();
        unit.SetBinding(TextBlock.TextProperty, new Binding("DepthSuffix"));
        var panel = new StackPanel { Orientation = Orientation.Horizontal };
        panel.Children.Add(value);
        panel.Children.Add(unit);
        Content = panel;
    }
}
