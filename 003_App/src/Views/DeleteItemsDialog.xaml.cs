using System.ComponentModel;
using System.Windows;

namespace Views
{
    /// <summary>
    /// Lists the selection by asset type with a tick box each; it closes with the result its
    /// DeleteAssetsDialogViewModel sets from OK or Cancel.
    /// </summary>
    public sealed partial class DeleteItemsDialog : Window
    {
        public DeleteItemsDialog()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                var viewModel = e.NewValue as DeleteAssetsDialogViewModel;
                if (viewModel != null)
                {
                    viewModel.PropertyChanged += OnViewModelPropertyChanged;
                }
            };
        }

        // The view model names its properties through hidden strings, so any change is checked
        // for a result.
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var result = ((DeleteAssetsDialogViewModel)sender).DialogResult;
            if (result.HasValue && IsVisible)
            {
                DialogResult = result;
            }
        }
    }
}
