using System.Windows;

namespace Views
{
    /// <summary>
    /// The live data settings: serial ports, accepted sentences, delay and transducer offset of the
    /// SensorSettingsViewModel it is given. OK keeps them only once they are applied.
    /// </summary>
    public sealed partial class LiveDataConfigWindow : Window
    {
        public LiveDataConfigWindow()
        {
            InitializeComponent();
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            if (((SensorSettingsViewModel)DataContext).TryApplySettings())
            {
                DialogResult = true;
            }
        }
    }
}
