
/*
 * Wraps a view model with a bindable Show flag. Only Show raises a change notification, and
 * ViewModel can be reassigned only inside the assembly.
 */
namespace App.Commands
{
    public sealed class PanelViewModel : ViewModelBase2
    {
        public PanelViewModel(ViewModelBase viewModel, bool show = true)
        {
            ViewModel = viewModel;
            Show = show;
        }

        private bool show;

        public bool Show
        {
            get { return show; }
            set
            {
                // Notifies on every set, even when the value is unchanged.
                show = value;
                OnPropertyChanged(ResourceStrings.Lookup(1109211453));
            }
        }

        private ViewModelBase viewModel;

        public ViewModelBase ViewModel
        {
            get { return viewModel; }
            internal set { viewModel = value; }
        }
    }
}
