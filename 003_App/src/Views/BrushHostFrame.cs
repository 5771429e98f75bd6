using System.Windows.Controls;
using App.Commands;

namespace Views
{
    /// <summary>
    /// The off-screen frame whose map panel is drawn into the 3-D surface brush; the panel draws
    /// the visual provider set as its DataContext.
    /// </summary>
    public sealed class BrushHostFrame : UserControl
    {
        public BrushHostFrame()
        {
            MyCanvas = new PanelControl();
            Content = MyCanvas;
        }

        public PanelControl MyCanvas { get; }
    }
}
