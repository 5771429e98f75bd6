// Stand-in for DevComponents.WpfDock.DockSite: a plain DockPanel holding the split panels, with the
// document area as Content, the attached DockSize, the layout string and the colour scheme call.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevComponents.WpfDock
{
    public class DockSite : DockPanel
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            "Content", typeof(object), typeof(DockSite), new PropertyMetadata(null, OnContentChanged));

        public static readonly DependencyProperty DockSizeProperty = DependencyProperty.RegisterAttached(
            "DockSize", typeof(double), typeof(DockSite), new PropertyMetadata(double.NaN));

        /// <summary>
        /// The document area; it is shown as the last child, filling the room the docked panels leave.
        /// </summary>
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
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

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var site = (DockSite)d;
            if (e.OldValue is UIElement oldContent)
                site.Children.Remove(oldContent);
            if (e.NewValue is UIElement newContent)
                site.Children.Add(newContent);
        }
    }
}
