// Stand-in for DevComponents.WpfRibbon.RibbonTab: a plain TabItem (a headered content control).
using System.Windows.Controls;

namespace DevComponents.WpfRibbon
{
    public class RibbonTab : TabItem
    {
    }
}
