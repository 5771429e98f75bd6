// Stand-in for DevComponents.WpfRibbon.ApplicationMenu: a plain tab that the Ribbon stand-in puts
// first among its tabs. It holds the backstage as its content, and opening it (IsPopupOpen) selects
// it, so the backstage pages show in the ribbon until another tab is chosen.
using System.Windows.Controls;

namespace DevComponents.WpfRibbon
{
    public class ApplicationMenu : TabItem
    {
        public object BackstageTab
        {
            get { return Content; }
            set { Content = value; }
        }

        public bool IsPopupOpen
        {
            get { return IsSelected; }
            set { IsSelected = value; }
        }
    }
}
