/*
 * Declares the target CommandSinkBinding consults; handled reports whether the sink dealt with the
 * command.
 */
using System.Windows.Input;

namespace VMCommanding
{
    public interface ICommandSink
    {
        bool CanExecuteCommand(ICommand command, object parameter, out bool handled);
        void ExecuteCommand(ICommand command, object parameter, out bool handled);
    }
}
