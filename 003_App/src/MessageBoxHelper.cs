/*
 * Shows a modal message dialog on the application dispatcher's thread. Dispatcher.Invoke is
 * synchronous, so the calling thread waits until the user closes the dialog.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Views;

/// <summary>
/// Shows message dialogs on the user interface thread
/// </summary>
public static class MessageBoxHelper
{
    public static bool ShowMessage(string title, string header, string message, string details, bool showErrorTools)
    {
        Application.Current.Dispatcher.Invoke(new Action(() => ShowMessageDialog(title, header, message, details, showErrorTools)), DispatcherPriority.Normal);
        // Always returns false, whatever the user does, because the dialog result is never read.
        return false;
    }

    private static void ShowMessageDialog(string title, string header, string message, string details, bool showErrorTools)
    {
        // The view model hides the cancel button and takes its close caption from the string
        // table.
        new MessageDialog
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen,
            DataContext = new MessageDialogViewModel
            {
                Title = title,
                Header = header,
                Message = message,
                Details = details,
                CloseButtonText = StringTable.Lookup(303954214),
                ShowCancelButton = false,
                ShowErrorTools = showErrorTools
            }
        }.ShowDialog();
    }
}
