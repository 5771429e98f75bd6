using System.Windows;

namespace Views
{
    /// <summary>
    /// Interaction logic for EquipmentProfilesWindow.xaml: the saved equipment profiles of an EquipmentProfilesViewModel; picking one shows its values to edit.
    /// </summary>
    public sealed partial class EquipmentProfilesWindow : Window
    {
        public EquipmentProfilesWindow()
        {
            InitializeComponent();
        }
    }
}
