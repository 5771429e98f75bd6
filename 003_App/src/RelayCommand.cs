using System;
using System.Diagnostics;
using System.Windows.Input;

/// <summary>
/// A simple command that relays its invocations to a method supplied via a delegate.
/// </summary>
public sealed class RelayCommand : ICommand
{
    private readonly Action<object> execute;
    private readonly Predicate<object> canExecute;

    /// <summary>
    /// Initializes a new instance of <see cref="RelayCommand"/>.
    /// </summary>
    /// <param name="execute">The delegate to invoke when the command runs.</param>
    public RelayCommand(Action<object> execute)
        : this(execute, null)
    {
    }

    /// <summary>
    /// Initializes a new instance of <see cref="RelayCommand"/>.
    /// </summary>
    /// <param name="execute">The action to perform when the command is invoked.</param>
    /// <param name="canExecute">The delegate to invoke when <see cref="CanExecute"/> is called.</param>
    public RelayCommand(Action<object> execute, Predicate<object> canExecute)
    {
        if (execute == null)
        {
            throw new ArgumentNullException("execute");
        }

        this.execute = execute;
        this.canExecute = canExecute;
    }

    [DebuggerStepThrough]
    public bool CanExecute(object parameter)
    {
        // A missing predicate means the command is always enabled.
        return this.canExecute == null || this.canExecute(parameter);
    }

    /// <summary>
    /// Subscriptions go to the global CommandManager, so enabled state is re-queried on WPF's
    /// requery events rather than raised by this command.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
        add
        {
            CommandManager.RequerySuggested += value;
        }

        remove
        {
            CommandManager.RequerySuggested -= value;
        }
    }

    public void Execute(object parameter)
    {
        this.execute(parameter);
    }
}
