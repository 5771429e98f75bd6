using System.Windows.Media;

/// <summary>
/// One drawing on the map surface. The surface hosts it as a visual child and asks it to draw
/// itself whenever the shown extent or size changes.
/// </summary>
public abstract class IVisualComponent : DrawingVisual
{
    public abstract void Render(App.Commands.PanelControl context);
}
