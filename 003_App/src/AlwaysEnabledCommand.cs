/// <summary>
/// ICommand that is always executable; Execute calls Run on the main view host's shared instance,
/// and CanExecuteChanged is never raised here.
/// </summary>
internal sealed class AlwaysEnabledCommand : System.Windows.Input.ICommand 
{
    public AlwaysEnabledCommand()
 
		{
    }

    public bool CanExecute(object parameter)
    {
        return true;
    }

   
    public event System.EventHandler CanExecuteChanged;

    public void Execute(object parameter)
    {
    	Views.MainViewHost.Instance.Run();
    }
}
