// Stand-in for DevComponents.WpfRibbon.BackstageTab: a plain TabItem.
using System.Windows.Controls;

namespace DevComponents.WpfRibbon
{
    public class BackstageTab : TabItem
    {
    }
}
