/*
 * Moves the active dock window's content into a separate maximized window and back. Execute
 * toggles between the two states. While content is popped out, a change of the active view model
 * first returns the old content to its dock window and then swaps the new view's content into the
 * same maximized window.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using DevComponents.WpfDock;
using System.Windows.Controls;
using Views;

public sealed class PopOutCommand : ICommand
{
    private EventHandler canExecuteChanged;
    private bool isFullScreen;
    private MaximizedWindow pipWindow2;
    private DockWindow pipWindow;
    private ContentPresenter presenter;

    public PopOutCommand()
    {
        MainViewHost.Instance.PropertyChanged += _currentInstance_PropertyChanged;
    }

    public bool CanExecute(object parameter)
    {
        return true;
    }

    public event EventHandler CanExecuteChanged
    {
        // Combines the handler in a compare-and-swap loop, retrying whenever another thread
        // replaced the field between the read and the swap.
        add
        {
            var old = canExecuteChanged;
            EventHandler _new;

            do
            {
                _new = (EventHandler) Delegate.Combine(old, value);
            } while (old !=
                     (old = Interlocked.CompareExchange(ref canExecuteChanged, (EventHandler) _new, old)));
        }

        remove
        {
            var old = canExecuteChanged;
            EventHandler _new;

            do
            {
                _new = (EventHandler) Delegate.Remove(old, value);
            } while (old !=
                     (old = Interlocked.CompareExchange(ref canExecuteChanged, (EventHandler) _new, old)));
        }
    }

    public void Execute(object parameter)
    {
        var currentFullsScreen = false;
        // Passing true never pops content out; it can only restore content that is already popped
        // out.
        if (parameter is bool member && member)
        {
            currentFullsScreen = true;
        }

        if (!isFullScreen && !currentFullsScreen && MainViewHost.Instance.ActiveViewModel != null)
        {
            pipWindow = MainViewHost.Instance.GetDockWindow(MainViewHost.Instance.ActiveViewModel);
            presenter = pipWindow.Content as ContentPresenter;
            pipWindow.Content = null;
            pipWindow2 = new MaximizedWindow();
            pipWindow2.contentHost.Content = presenter;
            isFullScreen = true;
            pipWindow2.Show();
        }
        else if (isFullScreen && pipWindow2 != null)
        {
            // Content leaves the maximized window before going back to the dock window because a
            // WPF element can have only one logical parent at a time.
            pipWindow2.contentHost.Content = null;
            pipWindow.Content = presenter;
            pipWindow.Visibility = Visibility.Visible;
            isFullScreen = false;
            pipWindow2.Close();
            pipWindow2 = null;
        }
    }

    private void _currentInstance_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "ActiveViewModel" && isFullScreen && pipWindow2 != null && MainViewHost.Instance.ActiveViewModel != null)
        {
            // Same order as restoring in Execute: the old view's content goes back to its dock
            // window before the newly active view's content is taken.
            pipWindow2.contentHost.Content = null;
            pipWindow.Content = presenter;
            pipWindow.Visibility = Visibility.Visible;

            pipWindow = MainViewHost.Instance.GetDockWindow(MainViewHost.Instance.ActiveViewModel);
            presenter = pipWindow.Content as ContentPresenter;
            pipWindow.Content = null;
            pipWindow2.contentHost.Content = presenter;
        }
    }
}
