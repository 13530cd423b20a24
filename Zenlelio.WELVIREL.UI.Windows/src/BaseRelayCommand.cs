using System;
using System.Diagnostics;
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI.Windows
{
	/// <summary>
	/// Wraps the methods that execute and validate a command.
	/// </summary>
	public abstract class BaseRelayCommand : ICommand
	{
		#region Events + Methods

		/// <summary />
		public event EventHandler CanExecuteChanged
		{
			// Subscribers go straight to CommandManager, so CanExecute is requeried on WPF's
			// global requery events, not per command.
			add    => CommandManager.RequerySuggested += value;
			remove => CommandManager.RequerySuggested -= value;
		}

		/// <summary>
		/// Raises the CanExecuteChanged event for the command.
		/// Re-queries all currently enabled commands to make sure 
		/// the enabled state of every command is still up to date.
		/// </summary>
		public void RaiseCanExecuteChanged()
		{
			// Recompute the enabled state of all registered commands
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary />
		[DebuggerStepThrough]
		bool ICommand.CanExecute(object parameter)
			=> CanExecute(parameter as object[] ?? new[] { parameter });

		/// <summary />
		void ICommand.Execute(object parameter)
			=> Execute(parameter as object[] ?? new[] { parameter });

		/// <summary />
		protected abstract bool CanExecute(object[] parameter);

		/// <summary />
		protected abstract void Execute(object[] parameter);

		#endregion
	}
}
