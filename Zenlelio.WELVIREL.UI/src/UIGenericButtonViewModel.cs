using System;

namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Represents a view model for a button.
    /// </summary>
    /// <seealso cref="IUIGenericButton&lt;T&gt;" />
    public abstract class UIGenericButtonViewModel<T> : IUIGenericButton<T>
        where T : class
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="UIGenericButtonViewModel&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="icon">An icon.</param>
        /// <param name="instruction">An instruction.</param>
        /// <param name="text">A text.</param>
        /// <param name="execute">A function to execute</param>
        protected UIGenericButtonViewModel(Enum icon, string instruction, string text, Action<T> execute)
            : this(icon, instruction, text, new DelegateCommand<T>(execute))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIGenericButtonViewModel&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="icon">An icon.</param>
        /// <param name="instruction">An instruction.</param>
        /// <param name="text">A text.</param>
        /// <param name="command">A command to execute.</param>
        protected UIGenericButtonViewModel(Enum icon, string instruction, string text, ICommand<T> command)
        {
            // The four properties are get-only and assigned only here, so a button cannot change
            // after construction. Any of them may be null: UINotificationButton passes null for
            // values it does not take.
            Icon = icon;
            Instruction = instruction;
            Text = text;
            // The Action overload arrives here with execute wrapped in a new DelegateCommand<T>.
            // The ICommand<T> overload stores the given command as it is.
            Command = command;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns an icon.
        /// </summary>
        public Enum Icon { get; }

        /// <summary>
        /// Returns an instruction.
        /// </summary>
        public string Instruction { get; }

        /// <summary>
        /// Returns a text.
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// Returns a command.
        /// </summary>
        public ICommand<T> Command { get; }
        #endregion
    }
}
