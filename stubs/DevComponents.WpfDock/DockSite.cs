// Stand-in for DevComponents.WpfDock.DockSite: a plain DockPanel holding the split panels, the last
// of them the document area (Content), with the attached DockSize, the layout string and the colour
// scheme call.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevComponents.WpfDock
{
    public class DockSite : DockPanel
    {
        public static readonly DependencyProperty DockSizeProperty = DependencyProperty.RegisterAttached(
            "DockSize", typeof(double), typeof(DockSite), new PropertyMetadata(double.NaN));

        /// <summary>
        /// The document area: the last child, which fills the room the docked panels leave.
        /// </summary>
        public object Content
        {
            get { return Children.Count == 0 ? null : Children[Children.Count - 1]; }
        }

        /// <summary>
        /// The stand-in keeps no layout of its own: it hands back the last layout it was given.
        /// </summary>
        public string Layout { get; set; } = string.Empty;

        public static double GetDockSize(UIElement element)
        {
            return (double)element.GetValue(DockSizeProperty);
        }

        public static void SetDockSize(UIElement element, double value)
        {
            element.SetValue(DockSizeProperty, value);
        }

        /// <summary>
        /// The plain controls have no colour schemes.
        /// </summary>
        public void ChangeColorScheme(eDockVisualStyle style, Color baseColor)
        {
        }
    }
}
