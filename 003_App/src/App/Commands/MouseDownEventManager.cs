using System.Windows;
using LorroZo.UserControls;

namespace App.Commands
{
    /// <summary>
    /// The mouse presses of a map (its GeoPlotterVisualMouseDown).
    /// </summary>
    public sealed class MouseDownEventManager : PlotterMouseEventManager
    {
        public static void AddListener(GeoPlotterVisualProvider map, IWeakEventListener listener)
        {
            Add<MouseDownEventManager>(map, listener);
        }

        protected override void StartListening(object source)
        {
            ((GeoPlotterVisualProvider)source).GeoPlotterVisualMouseDown += OnMouse;
        }

        protected override void StopListening(object source)
        {
            ((GeoPlotterVisualProvider)source).GeoPlotterVisualMouseDown -= OnMouse;
        }

        private void OnMouse(object sender, ViewportEventArgs e)
        {
            Deliver(sender, e, true);
        }
    }
}
