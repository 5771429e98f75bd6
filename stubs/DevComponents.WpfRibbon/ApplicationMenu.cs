// Stand-in for DevComponents.WpfRibbon.ApplicationMenu: a plain control holding the backstage and
// whether its popup is open.
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WpfRibbon
{
    public class ApplicationMenu : Control
    {
        public static readonly DependencyProperty BackstageTabProperty = DependencyProperty.Register(
            "BackstageTab", typeof(object), typeof(ApplicationMenu));

        public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register(
            "IsPopupOpen", typeof(bool), typeof(ApplicationMenu));

        public object BackstageTab
        {
            get { return GetValue(BackstageTabProperty); }
            set { SetValue(BackstageTabProperty, value); }
        }

        public bool IsPopupOpen
        {
            get { return (bool)GetValue(IsPopupOpenProperty); }
            set { SetValue(IsPopupOpenProperty, value); }
        }
    }
}
