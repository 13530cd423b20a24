using System;
using System.Windows.Input;

using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows
{
#region RelayCommandService class
  /// <summary>
  /// This class is an implementation of the IRelayCommandService interface on the WPF platform.
  /// </summary>
  public class RelayCommandService : IRelayCommandService
  {
#region Public methods
    /// <summary>
    /// The method creates a new RelayCommand instance based on a Command class instance by using the passed execute function.
    /// In this case no canExecute function is passed. The CanExecute method of the command always returns true.
    /// </summary>
    /// <param name="execute">The function that should be executed if the command is executed.</param>
    /// <returns>A RelayCommand instance based on a Command class instance.</returns>
    public ICommand CreateCommand(Action execute) => new RelayCommand(execute);
    /// <summary>
    /// The method creates a new RelayCommand instance based on a Command class instance by using the passed execute and canExecute functions.
    /// </summary>
    /// <param name="execute">The function that should be executed if the command is executed.</param>
    /// <param name="canExecute">The function that is used to call when the CanExecute method of the command is called.</param>
    /// <returns>A RelayCommand instance based on a Command class instance.</returns>
    public ICommand CreateCommand(Action execute, Func<Boolean> canExecute) => new RelayCommand(execute, canExecute);

    /// <summary>
    /// The method creates a new generic RelayCommand instance based on a Command class instance by using the passed execute function.
    /// In this case no canExecute function is passed. The CanExecute method of the command always returns true.
    /// </summary>
    /// <param name="execute">The function that should be executed if the command is executed.</param>
    /// <returns>A generic RelayCommand instance based on a Command class instance.</returns>
    public ICommand<T> CreateCommand<T>(Action<T> execute) => new RelayCommand<T>(execute);
    /// <summary>
    /// The method creates a new generic RelayCommand instance based on a Command class instance by using the passed execute and canExecute functions.
    /// </summary>
    /// <param name="execute">The function that should be executed if the command is executed.</param>
    /// <param name="canExecute">The function that is used to call when the CanExecute method of the command is called.</param>
    /// <returns>A generic RelayCommand instance based on a Command class instance.</returns>
    public ICommand<T> CreateCommand<T>(Action<T> execute, Func<T, Boolean> canExecute) => new RelayCommand<T>(execute, canExecute);

    /// <summary>
    /// The method creates a new generic RelayCommand instance based on a Command class instance by using the passed execute function.
    /// In this case no canExecute function is passed. The CanExecute method of the command always returns true.
    /// </summary>
    /// <param name="execute">The function that should be executed if the command is executed.</param>
    /// <returns>A generic RelayCommand instance based on a Command class instance.</returns>
    public ICommand<T, S> CreateCommand<T, S>(Action<T, S> execute) => new RelayCommand<T, S>(execute);
    /// <summary>
    /// The method creates a new generic RelayCommand instance based on a Command class instance by using the passed execute and canExecute functions.
    /// </summary>
    /// <param name="execute">The function that should be executed if the command is executed.</param>
    /// <param name="canExecute">The function that is used to call when the CanExecute method of the command is called.</param>
    /// <returns>A generic RelayCommand instance based on a Command class instance.</returns>
    public ICommand<T, S> CreateCommand<T, S>(Action<T, S> execute, Func<T, S, Boolean> canExecute) => new RelayCommand<T, S>(execute, canExecute);
  
    /// <summary>
    /// The method creates a new generic RelayCommand instance based on a Command class instance by using the passed execute function.
    /// In this case no canExecute function is passed. The CanExecute method of the command always returns true.
    /// </summary>
    /// <param name="execute">The function that should be executed if the command is executed.</param>
    /// <returns>A generic RelayCommand instance based on a Command class instance.</returns>
    public ICommand<T, S, Q> CreateCommand<T, S, Q>(Action<T, S, Q> execute) => new RelayCommand<T, S, Q>(execute);
    /// <summary>
    /// The method creates a new generic RelayCommand instance based on a Command class instance by using the passed execute and canExecute functions.
    /// </summary>
    /// <param name="execute">The function that should be executed if the command is executed.</param>
    /// <param name="canExecute">The function that is used to call when the CanExecute method of the command is called.</param>
    /// <returns>A generic RelayCommand instance based on a Command class instance.</returns>
    public ICommand<T, S, Q> CreateCommand<T, S, Q>(Action<T, S, Q> execute, Func<T, S, Q, Boolean> canExecute) => new RelayCommand<T, S, Q>(execute, canExecute);
 
    /// <summary>
    /// The method raises the CanExecuteChanged event for all registered commands.
    /// </summary>
    public void RaiseCanExecuteChanged() => CommandManager.InvalidateRequerySuggested();
  #endregion
  }
#endregion
}
