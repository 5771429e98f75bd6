// Stand-in for DevComponents.WpfDock.SplitPanel: a plain DockPanel holding dock windows, window
// groups and nested split panels as its children.
using System.Windows.Controls;

namespace DevComponents.WpfDock
{
    public class SplitPanel : DockPanel
    {
    }
}
