using System.Windows;
using LorroZo.UserControls;

namespace App.Commands
{
    /// <summary>
    /// The mouse releases of a map (its GeoPlotterVisualMouseUp).
    /// </summary>
    public sealed class MouseUpEventManager : PlotterMouseEventManager
    {
        public static void AddListener(GeoPlotterVisualProvider map, IWeakEventListener listener)
        {
            Add<MouseUpEventManager>(map, listener);
        }

        protected override void StartListening(object source)
        {
            ((GeoPlotterVisualProvider)source).GeoPlotterVisualMouseUp += OnMouse;
        }

        protected override void StopListening(object source)
        {
            ((GeoPlotterVisualProvider)source).GeoPlotterVisualMouseUp -= OnMouse;
        }

        private void OnMouse(object sender, ViewportEventArgs e)
        {
            Deliver(sender, e, true);
        }
    }
}
