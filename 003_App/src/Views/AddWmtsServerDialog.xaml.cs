using System.Windows;

namespace Views
{
    /// <summary>
    /// Interaction logic for AddWmtsServerDialog.xaml: a WMTS server's name and capabilities URL; OK closes once its layers were read.
    /// </summary>
    public sealed partial class AddWmtsServerDialog : Window
    {
        public AddWmtsServerDialog()
        {
            InitializeComponent();
            NameInputDialog.CloseOnDialogResult(this);
        }
    }
}
