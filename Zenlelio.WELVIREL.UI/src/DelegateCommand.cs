using System;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// DelegateCommand
    /// </summary>
    public class DelegateCommand : BaseDelegateCommand
    {
        #region Static Function/Action

        /// <summary>
        /// Action which do nothing.
        /// </summary>
        public static readonly Action _NopAction = () => { };

        /// <summary>
        /// Action which always returns true.
        /// </summary>
        public static readonly Func<bool> _FuncTrue = () => true;

        /// <summary>
        /// Action which always returns false.
        /// </summary>
        public static readonly Func<bool> _FuncFalse = () => false;

        /// <summary>
        /// Action which always returns true.
        /// </summary>
        public static readonly Func<object, bool> _FuncTrueWithParam = p => true;

        /// <summary>
        /// Action which always returns false.
        /// </summary>
        public static readonly Func<object, bool> _FuncFalseWithParam = p => false;

        #endregion Static Function/Action

        private readonly Action _Execute;
        private readonly Func<bool> _CanExecute;

        private readonly Action<object> _ExecuteWithParam;
        private readonly Func<object, bool> _CanExecuteWithParam;

        /// <summary>
        /// A shared command that does nothing and is always disabled.
        /// </summary>
        public static readonly DelegateCommand EmptyCommand = new DelegateCommand(_NopAction, _FuncFalse);

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand"/> class.
        /// </summary>
        /// <param name="execute">The execute.</param>
        public DelegateCommand(Action execute)
            : this(execute, _FuncTrue)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand"/> class.
        /// </summary>
        /// <param name="execute">The execute.</param>
        /// <param name="canExecute">The can execute.</param>
        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            // Each constructor pair sets only one pair of delegates; the other pair stays null.
            _Execute = execute;
            _CanExecute = canExecute;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand"/> class.
        /// </summary>
        /// <param name="execute">The execute.</param>
        public DelegateCommand(Action<object> execute)
            : this(execute, _FuncTrueWithParam)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand"/> class.
        /// </summary>
        /// <param name="execute">The execute.</param>
        /// <param name="canExecute">The can execute.</param>
        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _ExecuteWithParam = execute;
            _CanExecuteWithParam = canExecute;
        }


        /// <summary>
        /// Executes the action.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter = null)
        {
            // The parameter-taking delegate takes priority whenever it was supplied.
            if (_ExecuteWithParam != null)
                _ExecuteWithParam(parameter);
            else
                _Execute();
        }

        /// <summary>
        /// Checks if this command can be executed.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        public bool CanExecute(object parameter = null)
        {
            if (_CanExecuteWithParam != null)
                return _CanExecuteWithParam(parameter);

            // Reached only when a parameterless constructor was used.
            return _CanExecute();
        }

        /// <summary>
        /// Executes the action.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        protected override void Execute(params object[] parameter)
        {
            // A single element is unwrapped so a plain binding value reaches the delegate as
            // itself. Longer arrays are passed whole. Example: [5] passes 5; [a, b] passes the
            // array.
            Execute(parameter != null && parameter.Length == 1 ? parameter[0] : parameter);
        }

        /// <summary>
        /// Checks if this command can be executed.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        protected override bool CanExecute(params object[] parameter)
        {
            return CanExecute(parameter != null && parameter.Length == 1 ? parameter[0] : parameter);
        }
    }

    /// <summary>
    /// DelegateCommand with 1 generic parameter.
    /// </summary>
    /// <typeparam name="T">Type of the command parameter.</typeparam>
    public class DelegateCommand<T> : BaseDelegateCommand, ICommand<T>
    {
        #region Static Actions/Functions

        /// <summary>
        /// Action which does nothing.
        /// </summary>
        public static readonly Action<T> _NopAction = _ => { };

        /// <summary>
        /// Action which always returns true.
        /// </summary>
        public static readonly Func<T, bool> _FuncTrue = _ => true;

        /// <summary>
        /// Action which always returns false.
        /// </summary>
        public static readonly Func<T, bool> _FuncFalse = _ => false;

        #endregion

        private readonly Action<T> _Execute;
        private readonly Func<T, bool> _CanExecute;

        /// <summary>
        /// There is one instance per closed generic type, for example one for
        /// DelegateCommand&lt;int&gt; and one for DelegateCommand&lt;string&gt;.
        /// </summary>
        public static readonly DelegateCommand<T> EmptyCommand = new DelegateCommand<T>(_NopAction, _FuncFalse);


        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand"/> class.
        /// </summary>
        /// <param name="execute">The execute action.</param>
        public DelegateCommand(Action<T> execute) : this(execute, _FuncTrue)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand"/> class.
        /// </summary>
        /// <param name="execute">The execute action.</param>
        /// <param name="canExecute">The can execute function.</param>
        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            _Execute = execute;
            _CanExecute = canExecute;
        }

        /// <summary>
        /// Executes the action.
        /// </summary>
        /// <param name="param">The parameter.</param>
        public void Execute(T param)
        {
            _Execute(param);
        }

        /// <summary>
        /// Checks if this command can be executed.
        /// </summary>
        /// <param name="param">The parameter.</param>
        /// <returns></returns>
        public bool CanExecute(T param)
        {
            return _CanExecute(param);
        }

        /// <summary>
        /// Executes the action.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        protected override void Execute(params object[] parameter)
        {
            // Throws on an empty array or a mismatched type, unlike CanExecute, which returns
            // false. A null parameter for a value-type T throws during unboxing.
            _Execute(parameter.GetParameterAt<T>(0));
        }


        /// <summary>
        /// Checks if this command can be executed.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        protected override bool CanExecute(params object[] parameter)
        {
            // A missing or mistyped parameter disables the command instead of throwing. Null never
            // satisfies "is T", so a null parameter also gives false.
            return parameter?.Length > 0 && parameter[0] is T typedParameter && _CanExecute(typedParameter);
        }
    }

    /// <summary>
    /// DelegateCommand with 2 generic parameters.
    /// </summary>
    /// <typeparam name="T">Type of the first parameter.</typeparam>
    /// <typeparam name="S">Type of the second parameter.</typeparam>
    public class DelegateCommand<T, S> : BaseDelegateCommand, ICommand<T, S>
    {
        #region Static Actions/Functions

        /// <summary>
        /// Action which does nothing.
        /// </summary>
        public static readonly Action<T, S> _NopAction = (t, s) => { };

        /// <summary>
        /// Action which always returns true.
        /// </summary>
        public static readonly Func<T, S, bool> _FuncTrue = (t, s) => true;

        /// <summary>
        /// Action which always returns false.
        /// </summary>
        public static readonly Func<T, S, bool> _FuncFalse = (t, s) => false;

        #endregion

        private readonly Action<T, S> _Execute;
        private readonly Func<T, S, bool> _CanExecute;

        public static readonly DelegateCommand<T, S> EmptyCommand = new DelegateCommand<T, S>(_NopAction, _FuncFalse);

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand"/> class.
        /// </summary>
        /// <param name="execute">The execute action.</param>
        public DelegateCommand(Action<T, S> execute) : this(execute, _FuncTrue)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand"/> class.
        /// </summary>
        /// <param name="execute">The execute action.</param>
        /// <param name="canExecute">The can execute function.</param>
        public DelegateCommand(Action<T, S> execute, Func<T, S, bool> canExecute)
        {
            _Execute = execute;
            _CanExecute = canExecute;
        }

        /// <summary>
        /// Executes the action.
        /// </summary>
        /// <param name="param1">The first parameter.</param>
        /// <param name="param2">The second parameter.</param>
        public void Execute(T param1, S param2)
        {
            _Execute(param1, param2);
        }

        /// <summary>
        /// Checks if this command can be executed.
        /// </summary>
        /// <param name="param1">The first parameter.</param>
        /// <param name="param2">The second parameter.</param>
        /// <returns></returns>
        public bool CanExecute(T param1, S param2)
        {
            return _CanExecute(param1, param2);
        }

        /// <summary>
        /// Executes the action
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        protected override void Execute(params object[] parameter)
        {
            _Execute(parameter.GetParameterAt<T>(0), parameter.GetParameterAt<S>(1));
        }

        /// <summary>
        /// Checks if this command can be executed.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        protected override bool CanExecute(params object[] parameter)
        {
            // Needs at least two elements, typed T and S in that order. A null in either slot
            // gives false.
            return parameter?.Length > 1 && parameter[0] is T && parameter[1] is S && _CanExecute((T)parameter[0], (S)parameter[1]);
        }
    }

    /// <summary>
    /// DelegateCommand with 3 generic parameters.
    /// </summary>
    /// <typeparam name="T">Type of the first parameter.</typeparam>
    /// <typeparam name="S">Type of the second parameter.</typeparam>
    /// <typeparam name="Q">Type of the third parameter.</typeparam>
    public class DelegateCommand<T, S, Q> : BaseDelegateCommand, ICommand<T, S, Q>
    {
        #region Static Actions/Functions

        /// <summary>
        /// Action which does nothing.
        /// </summary>
        public static readonly Action<T, S, Q> _NopAction = (t, s, q) => { };

        /// <summary>
        /// Action which always returns true.
        /// </summary>
        public static readonly Func<T, S, Q, bool> _FuncTrue = (t, s, q) => true;

        /// <summary>
        /// Action which always returns false.
        /// </summary>
        public static readonly Func<T, S, Q, bool> _FuncFalse = (t, s, q) => false;

        #endregion

        private readonly Action<T, S, Q> _Execute;
        private readonly Func<T, S, Q, bool> _CanExecute;

        public static readonly DelegateCommand<T, S, Q> EmptyCommand =
            new DelegateCommand<T, S, Q>(_NopAction, _FuncFalse);


        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand"/> class.
        /// </summary>
        /// <param name="execute">The execute action.</param>
        public DelegateCommand(Action<T, S, Q> execute) : this(execute, _FuncTrue)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand"/> class.
        /// </summary>
        /// <param name="execute">The execute action.</param>
        /// <param name="canExecute">The can execute function.</param>
        public DelegateCommand(Action<T, S, Q> execute, Func<T, S, Q, bool> canExecute)
        {
            _Execute = execute;
            _CanExecute = canExecute;
        }

        /// <summary>
        /// Executes the action.
        /// </summary>
        /// <param name="param1">The first parameter.</param>
        /// <param name="param2">The second parameter.</param>
        /// <param name="param3">The third parameter.</param>
        public void Execute(T param1, S param2, Q param3)
        {
            _Execute(param1, param2, param3);
        }

        /// <summary>
        /// Checks if this command can be executed.
        /// </summary>
        /// <param name="param1">The first parameter.</param>
        /// <param name="param2">The second parameter.</param>
        /// <param name="param3">The third parameter.</param>
        /// <returns></returns>
        public bool CanExecute(T param1, S param2, Q param3)
        {
            return _CanExecute(param1, param2, param3);
        }

        /// <summary>
        /// Executes the action
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        protected override void Execute(params object[] parameter)
        {
            _Execute(parameter.GetParameterAt<T>(0), parameter.GetParameterAt<S>(1), parameter.GetParameterAt<Q>(2));
        }

        /// <summary>
        /// Checks if this command can be executed.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        protected override bool CanExecute(params object[] parameter)
        {
            // Needs at least three elements, typed T, S and Q in that order. A null in any slot
            // gives false.
            return parameter?.Length > 2 && parameter[0] is T && parameter[1] is S && parameter[2] is Q &&
                   _CanExecute((T)parameter[0], (S)parameter[1], (Q)parameter[2]);
        }
    }
}
