// Stand-in for DevComponents.WpfRibbon.Ribbon: a plain TabControl of ribbon tabs with its application menu.
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WpfRibbon
{
    public class Ribbon : TabControl
    {
        public static readonly DependencyProperty ApplicationMenuProperty = DependencyProperty.Register(
            "ApplicationMenu", typeof(ApplicationMenu), typeof(Ribbon));

        public ApplicationMenu ApplicationMenu
        {
            get { return (ApplicationMenu)GetValue(ApplicationMenuProperty); }
            set { SetValue(ApplicationMenuProperty, value); }
        }
    }
}
