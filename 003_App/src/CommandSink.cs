using System;
using System.Collections.Generic;
using System.Windows.Input;

/// <summary>
/// Maps commands to handler pairs; registering the same command again replaces its earlier
/// handlers.
/// </summary>
public sealed class CommandSink : VMCommanding.ICommandSink
{
    private readonly Dictionary<ICommand, CommandHandlers> _registeredCommands = new Dictionary<ICommand, CommandHandlers>();

    public CommandSink()
    {
    }

    public void Register(ICommand command, Predicate<object> canExecute, Action<object> execute)
    {
        ThrowIfFalsy(command, "command");
        ThrowIfFalsy(canExecute, "canExecute");
        ThrowIfFalsy(execute, "execute");

        this._registeredCommands[command] = new CommandHandlers(canExecute, execute);
    }

    public void Unregister(ICommand command)
    {
        ThrowIfFalsy(command, "command");

        // Removing a command that is not registered is a no-op.
        if (this._registeredCommands.ContainsKey(command))
        {
            this._registeredCommands.Remove(command);
        }
    }

    #region COmmand Sink Implementation

    /// <summary>
    /// Reports through the out parameter whether the command is registered here
    /// and, if it is, returns the result of its registered predicate.
    /// </summary>
    /// <param name="command"></param>
    /// <param name="parameter"></param>
    /// <param name="canExecute"></param>
    public bool CanExecuteCommand(ICommand command, object parameter, out bool canExecute)
    {
        ThrowIfFalsy(command, "command");

        if (this._registeredCommands.ContainsKey(command))
        {
            // The out flag says the command is handled here; the return value is the predicate's
            // answer. An unregistered command reports false for both.
            canExecute = true;
            return this._registeredCommands[command].canExecute(parameter);
        }

        canExecute = false;
        return false;
    }

    /// <summary>
    /// Runs the registered action of the command, if there is one,
    /// and reports through the out parameter whether it was run.
    /// </summary>
    /// <param name="command"></param>
    /// <param name="parameter"></param>
    /// <param name="executed"></param>
    public void ExecuteCommand(ICommand command, object parameter, out bool executed)
    {
        ThrowIfFalsy(command, "command");

        if (this._registeredCommands.ContainsKey(command))
        {
            executed = true;
            // The executed flag is set before the action runs, so it is true even if the action
            // throws.
            this._registeredCommands[command].execute(parameter);
        }
        else
        {
            executed = false;
        }
    }

    /// <summary>
    /// Only null counts; empty or default values pass.
    /// </summary>
    private static void ThrowIfFalsy(object x, string xKey)
    {
        if (x == null)
        {
            throw new ArgumentNullException(xKey);
        }
    }

    #endregion

    /// <summary>
    /// Both delegates are non-null because Register rejects null.
    /// </summary>
    private struct CommandHandlers
    {
        public readonly Predicate<object> canExecute;

        public readonly Action<object> execute;

        public CommandHandlers(Predicate<object> canExecute, Action<object> execute)
        {
            this.canExecute = canExecute;
            this.execute = execute;
        }
    }
}
