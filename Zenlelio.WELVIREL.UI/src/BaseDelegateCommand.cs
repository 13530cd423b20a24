using System;
using System.Diagnostics;
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// BaseDelegateCommand
    /// </summary>
    public abstract class BaseDelegateCommand : ICommand
    {
        /// <summary>
        /// Checks if this command can be executed.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        protected abstract bool CanExecute(params object[] parameter);

        /// <summary>
        /// Executes the action.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        protected abstract void Execute(params object[] parameter);

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// WPF requeries CanExecute when this event fires, so the owner must call it after any
        /// state change that affects CanExecute.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        [DebuggerStepThrough]
        bool ICommand.CanExecute(object parameter)
        {
            // An object[] parameter, such as one from a multi-binding, is passed through as it is.
            // Any other value, including null, is wrapped as a single element, so overrides always
            // receive a non-null array.
            return CanExecute((parameter as object[]) ?? new[] { parameter });
        }

        void ICommand.Execute(object parameter)
        {
            Execute((parameter as object[]) ?? new[] { parameter });
        }
    }
}
