using System.Windows;
using LorroZo.UserControls;

namespace App.Commands
{
    /// <summary>
    /// The mouse moves of a map (its GeoPlotterVisualMouseMoved); the left button counts as down
    /// while the map holds the mouse.
    /// </summary>
    public sealed class MouseMoveEventManager : PlotterMouseEventManager
    {
        public static void AddListener(GeoPlotterVisualProvider map, IWeakEventListener listener)
        {
            Add<MouseMoveEventManager>(map, listener);
        }

        protected override void StartListening(object source)
        {
            ((GeoPlotterVisualProvider)source).GeoPlotterVisualMouseMoved += OnMouse;
        }

        protected override void StopListening(object source)
        {
            ((GeoPlotterVisualProvider)source).GeoPlotterVisualMouseMoved -= OnMouse;
        }

        private void OnMouse(object sender, ViewportEventArgs e)
        {
            Deliver(sender, e, e.handled);
        }
    }
}
