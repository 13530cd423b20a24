using System;

namespace Zenlelio.WELVIREL.UI.Windows
{
	/// <summary>
	/// Wraps the methods that execute and validate a command.
	/// </summary>
	public class RelayCommand : BaseRelayCommand
	{
		#region Fields

		/// <summary>
		/// No-operation action. Noop. What a mouthful. 
		/// </summary>
		public static readonly Action _NopAction
			= () => { };

		/// <summary>
		/// Function that will always return <c>true</c>.
		/// </summary>
		public static readonly Func<bool> _FuncTrue
			= () => true;

		/// <summary>
		/// Function that will always return <c>false</c>.
		/// </summary>
		public static readonly Func<bool> _FuncFalse
			= () => false;

		/// <summary>
		/// Function that will always return <c>true</c>.
		/// </summary>
		public static readonly Func<object, bool> _FuncTrueWithParam
			= p => true;

		/// <summary>
		/// Function that will always return <c>false</c>.
		/// </summary>
		public static readonly Func<object, bool> _FuncFalseWithParam
			= p => false;

		private readonly Action              _Execute;
		private readonly Func<bool>          _CanExecute;

		private readonly Action<object>      _ExecuteWithParam;
		private readonly Func<object, bool>  _CanExecuteWithParam;

		/// <summary>
		/// Command that wont do diddly squat.
		/// </summary>
		public static readonly RelayCommand EmptyCommand
			= new RelayCommand(_NopAction, _FuncFalse);

		#endregion

		#region Constructor + Methods

		/// <summary />
		public RelayCommand(Action execute)
			: this(execute, _FuncTrue) { }

		/// <summary />
		public RelayCommand(Action execute, Func<bool> canExecute)
		{
			_Execute     = execute;
			_CanExecute  = canExecute;
		}

		/// <summary />
		public RelayCommand(Action<object> execute)
			: this(execute, _FuncTrueWithParam) { }

		/// <summary />
		public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
		{
			// Only one pair of delegates is set; the parameterised pair takes precedence when both
			// paths are checked.
			_ExecuteWithParam    = execute;
			_CanExecuteWithParam = canExecute;
		}

		/// <summary />
		public void Execute(object parameter = null)
		{
			if(_ExecuteWithParam != null)
			{
				_ExecuteWithParam(parameter);
			}
			else
			{
				_Execute();
			}
		}

		/// <summary />
		public bool CanExecute(object parameter = null)
		{
			if(_CanExecuteWithParam != null)
			{
				return _CanExecuteWithParam(parameter);
			}
			
			return _CanExecute();
		}

		#region Overrides

		/// <summary />
		protected override void Execute(object[] parameter)
		{
			// A single-element array is unwrapped so the delegate gets the original argument;
			// other arrays are passed whole.
			Execute(parameter?.Length == 1 ? parameter[0] : parameter);
		}

		/// <summary />
		protected override bool CanExecute(object[] parameter)
		{
			return CanExecute(parameter?.Length == 1 ? parameter[0] : parameter);
		}

		#endregion

		#endregion
	}

	/// <summary>
	/// Wraps the methods that execute and validate a command.
	/// </summary>
	/// <typeparam name="T"> Parameter passed to command. </typeparam>
	public class RelayCommand<T> : BaseRelayCommand, ICommand<T>
	{
		#region Fields

		/// <summary>
		/// No-operation action.
		/// </summary>
		public static readonly Action<T> _NopAction
			= _ => { };

		/// <summary>
		/// Function that will always return <c>true</c>.
		/// </summary>
		public static readonly Func<T, bool> _FuncTrue
			= _ => true;

		/// <summary>
		/// Function that will always return <c>false</c>.
		/// </summary>
		public static readonly Func<T, bool> _FuncFalse
			= _ => false;

		private readonly Action<T>     _Execute;
		private readonly Func<T, bool> _CanExecute;

		/// <summary>
		/// Blank command.
		/// </summary>
		public static readonly RelayCommand<T> EmptyCommand
			= new RelayCommand<T>(_NopAction, _FuncFalse);

		#endregion

		#region Constructor + Methods

		/// <summary />
		public RelayCommand(Action<T> execute)
			: this(execute, _FuncTrue) { }

		/// <summary />
		public RelayCommand(Action<T> execute, Func<T, bool> canExecute)
		{
			_Execute    = execute;
			_CanExecute = canExecute;
		}

		/// <summary />
		public void Execute(T param)
		{
			_Execute(param);
		}

		/// <summary />
		public bool CanExecute(T param)
		{
			return _CanExecute(param);
		}

		#region Overrides

		/// <summary />
		protected override void Execute(object[] parameter)
		{
			// Execute does not check types itself; GetParameterAt decides what a missing or
			// wrong-typed item gives.
			_Execute(parameter.GetParameterAt<T>(0));
		}

		/// <summary />
		protected override bool CanExecute(object[] parameter)
		{
			// A missing argument, or a null or wrong-typed one, disables the command; a null never
			// matches the pattern, even for a reference T.
			return parameter != null
				&& parameter.Length > 0
				&& parameter[0] is T t
				&& _CanExecute(t);
		}

		#endregion

		#endregion
	}

	/// <summary>
	/// Wraps the methods that execute and validate a command.
	/// </summary>
	/// <typeparam name="T"> Parameter passed to the The first command to use. </typeparam>
	/// <typeparam name="S"> Parameter passed to the The second command to use. </typeparam>
	public class RelayCommand<T, S> : BaseRelayCommand, ICommand<T, S>
	{
		#region Fields

		public static readonly Action<T, S> _NopAction 
			= (t, s) => { };
		
		public static readonly Func<T, S, bool> _FuncTrue 
			= (t, s) => true;
		
		public static readonly Func<T, S, bool> _FuncFalse
			= (t, s) => false;

		private readonly Action<T, S>     _Execute;
		private readonly Func<T, S, bool> _CanExecute;

		public static readonly RelayCommand<T, S> EmptyCommand
			= new RelayCommand<T, S>(_NopAction, _FuncFalse);

		#endregion

		#region Constructor + Methods

		/// <summary />
		public RelayCommand(Action<T, S> execute)
			: this(execute, _FuncTrue) { }

		/// <summary />
		public RelayCommand(Action<T, S> execute, Func<T, S, bool> canExecute)
		{
			_Execute    = execute;
			_CanExecute = canExecute;
		}

		/// <summary />
		public void Execute(T param1, S param2)
		{
			_Execute(param1, param2);
		}

		/// <summary />
		public bool CanExecute(T param1, S param2)
		{
			return _CanExecute(param1, param2);
		}

		#region Overrides

		/// <summary />
		protected override void Execute(object[] parameter)
		{
			_Execute(parameter.GetParameterAt<T>(0), parameter.GetParameterAt<S>(1));
		}

		/// <summary />
		protected override bool CanExecute(object[] parameter)
		{
			// Both arguments must be present and of the right types before the delegate is asked.
			return parameter != null
				&& parameter.Length > 1
				&& parameter[0] is T t
				&& parameter[1] is S s
				&& _CanExecute(t, s);
		}

		#endregion

		#endregion
	}

	public class RelayCommand<T, S, Q> : BaseRelayCommand, ICommand<T, S, Q>
	{
		#region Fields

		public static readonly Action<T, S, Q> _NopAction
			= (t, s, q) => { };

		public static readonly Func<T, S, Q, bool> _FuncTrue
			= (t, s, q) => true;

		public static readonly Func<T, S, Q, bool> _FuncFalse
			= (t, s, q) => false;

		private readonly Action<T, S, Q>     _Execute;
		private readonly Func<T, S, Q, bool> _CanExecute;

		public static readonly RelayCommand<T, S, Q> EmptyCommand
			= new RelayCommand<T, S, Q>(_NopAction, _FuncFalse);

		#endregion

		#region Constructor + Methods

		/// <summary />
		public RelayCommand(Action<T, S, Q> execute)
			: this(execute, _FuncTrue) { }

		/// <summary />
		public RelayCommand(Action<T, S, Q> execute, Func<T, S, Q, bool> canExecute)
		{
			_Execute    = execute;
			_CanExecute = canExecute;
		}

		/// <summary />
		public void Execute(T param1, S param2, Q param3)
		{
			_Execute(param1, param2, param3);
		}

		/// <summary />
		public bool CanExecute(T param1, S param2, Q param3)
		{
			return _CanExecute(param1, param2, param3);
		}

		#region Overrides

		/// <summary />
		protected override void Execute(object[] parameter)
		{
			_Execute(parameter.GetParameterAt<T>(0), parameter.GetParameterAt<S>(1), parameter.GetParameterAt<Q>(2));
		}

		/// <summary />
		protected override bool CanExecute(object[] parameter)
		{
			// All three arguments must exist and match their types; any null disables the command.
			return parameter != null
				&& parameter.Length > 2
				&& parameter[0] is T t
				&& parameter[1] is S s
				&& parameter[2] is Q q
				&& _CanExecute(t, s, q);
		}

		#endregion

		#endregion
	}
}
