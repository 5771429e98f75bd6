using System.ComponentModel;
using System.Windows;

namespace Views
{
    /// <summary>
    /// The start-up window: recent workspaces, open and new. It closes with the result its
    /// StartupViewModel sets once a workspace is open.
    /// </summary>
    public sealed partial class StartupDialog : Window
    {
        public StartupDialog()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                var viewModel = e.NewValue as StartupViewModel;
                if (viewModel != null)
                {
                    viewModel.PropertyChanged += OnViewModelPropertyChanged;
                }
            };
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DialogResult" && IsVisible)
            {
                DialogResult = ((StartupViewModel)sender).DialogResult;
            }
        }
    }
}
