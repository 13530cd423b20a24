/*
 * Builds ICommand objects from delegates taking zero to three typed parameters. Each overload
 * comes in a form with and without a matching canExecute predicate. RaiseCanExecuteChanged asks
 * command consumers to query the state again.
 */
using System;
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI
{
    public interface IRelayCommandService
    {
        ICommand CreateCommand(Action execute);
        ICommand CreateCommand(Action execute, Func<bool> canExecute);
        ICommand<T> CreateCommand<T>(Action<T> execute);
        ICommand<T> CreateCommand<T>(Action<T> execute, Func<T, bool> canExecute);
        ICommand<T, S> CreateCommand<T, S>(Action<T, S> execute);
        ICommand<T, S> CreateCommand<T, S>(Action<T, S> execute, Func<T, S, bool> canExecute);
        ICommand<T, S, Q> CreateCommand<T, S, Q>(Action<T, S, Q> execute);
        ICommand<T, S, Q> CreateCommand<T, S, Q>(Action<T, S, Q> execute, Func<T, S, Q, bool> canExecute);
        
        void RaiseCanExecuteChanged();
    }
}
