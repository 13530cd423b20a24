using System;

namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Represents a view model for a notification window's button.
    /// </summary>
    /// <seealso cref="UIGenericButtonViewModel{IUINotification}" />
    /// <seealso cref="IUINotificationButton" />
    public class UINotificationButton : UIGenericButtonViewModel<IUINotification>, IUINotificationButton
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UINotificationButton"/> class.
        /// </summary>
        /// <param name="execute">A function to execute.</param>
        public UINotificationButton(Action<IUINotification> execute) : base(null, null, null, execute) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UINotificationButton" /> class.
        /// </summary>
        /// <param name="command">A command to execute.</param>
        public UINotificationButton(ICommand<IUINotification> command) : base(null, null, null, command) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UINotificationButton" /> class.
        /// </summary>
        /// <param name="instruction">An instruction.</param>
        /// <param name="execute">A function to execute.</param>
        public UINotificationButton(string instruction, Action<IUINotification> execute) : base(null, instruction, null, execute) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UINotificationButton" /> class.
        /// </summary>
        /// <param name="instruction">An instruction.</param>
        /// <param name="command">A command to execute.</param>
        public UINotificationButton(string instruction, ICommand<IUINotification> command) : base(null, instruction, null, command) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UINotificationButton"/> class.
        /// </summary>
        /// <param name="icon">An icon</param>
        /// <param name="instruction">An instruction.</param>
        /// <param name="text">A text.</param>
        /// <param name="execute">A function to execute.</param>
        public UINotificationButton(Enum icon, string instruction, string text, Action<IUINotification> execute)
            : base(icon, instruction, text, execute)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UINotificationButton"/> class.
        /// </summary>
        /// <param name="icon">An icon</param>
        /// <param name="instruction">An instruction.</param>
        /// <param name="text">A text.</param>
        /// <param name="command">A command to execute.</param>
        public UINotificationButton(Enum icon, string instruction, string text, ICommand<IUINotification> command)
            : base(icon, instruction, text, command)
        {
        }
        #endregion
    }
}
