namespace Views
{
    /// <summary>
    /// Forgets the view models of views the dock has closed.
    /// </summary>
    public static class WindowManager
    {
        /// <summary>
        /// Called after the dock drops a view model, so its asset gets a fresh one when it opens
        /// again.
        /// </summary>
        public static void CloseViewModels(ViewModelBase3 viewModel)
        {
            MainViewModel.RemoveViewModel(viewModel);
        }
    }
}
