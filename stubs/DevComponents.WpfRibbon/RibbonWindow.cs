// Stand-in for DevComponents.WpfRibbon.RibbonWindow: a plain WPF Window.
using System.Windows;

namespace DevComponents.WpfRibbon
{
    public class RibbonWindow : Window
    {
    }
}
