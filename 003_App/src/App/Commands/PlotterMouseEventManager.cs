using System.Windows;
using LorroZo.UserControls;

namespace App.Commands
{
    /// <summary>
    /// Hands one kind of a map's mouse events to weak listeners as PlotterMouseEventArgs, so a
    /// listener can be collected while the map lives on; one manager a kind.
    /// </summary>
    public abstract class PlotterMouseEventManager : WeakEventManager
    {
        protected static void Add<T>(GeoPlotterVisualProvider map, IWeakEventListener listener) where T : PlotterMouseEventManager, new()
        {
            var manager = (T)GetCurrentManager(typeof(T));
            if (manager == null)
            {
                manager = new T();
                SetCurrentManager(typeof(T), manager);
            }
            manager.ProtectedAddListener(map, listener);
        }

        protected void Deliver(object sender, ViewportEventArgs e, bool leftButton)
        {
            DeliverEvent(sender, new PlotterMouseEventArgs(e, leftButton));
        }
    }
}
