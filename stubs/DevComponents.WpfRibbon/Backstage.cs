// Stand-in for DevComponents.WpfRibbon.Backstage: a plain TabControl of backstage tabs.
using System.Windows.Controls;

namespace DevComponents.WpfRibbon
{
    public class Backstage : TabControl
    {
    }
}
