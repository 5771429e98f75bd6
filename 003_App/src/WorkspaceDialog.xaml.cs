using System.Windows;

/// <summary>
/// Asks before assets are deleted from the workspace, shown with a WarningMessage as its
/// DataContext. ShowDialog returns true when confirmed, false when cancelled.
/// </summary>
public partial class WorkspaceDialog : Window
{
    public WorkspaceDialog()
    {
        InitializeComponent();
    }

    private void OnConfirm(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
    }
}
