using JetBrains.Annotations;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Button shown in the footer of a dialog window.
    /// </summary>
    public sealed class UIDialogButton : UIGenericButtonViewModel<IDialogButtonViewModel>, IUIDialogButton
    {
        /// <summary>
        /// Gets a value indicating whether the button is a "default", that is
        /// has a special highlight on it.
        /// </summary>
        public bool IsDefault { get; }

        /// <summary>
        /// Gets a value indicating whether the button is a "cancel", that is
        /// executes a special command on UIDialogViewModel for cancel request.
        /// </summary>
        public bool IsCancel { get; }

        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="UIDialogButton"/> instance.
        /// </summary>
        /// <param name="instruction">
        /// A button title.
        /// </param>
        /// <param name="execute">
        /// Execute delegate for the UICommand implementation that is used to define the command action of this button.
        /// </param>
        /// <remarks>
        /// Creates an UIDialogButton instance that is neither default nor cancel nor command button.
        /// </remarks>
        public UIDialogButton([NotNull] string instruction,
                              [NotNull] System.Action<IDialogButtonViewModel> execute) :
                        this(instruction, new DelegateCommand<IDialogButtonViewModel>(execute))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIDialogButton"/> instance.
        /// </summary>
        /// <param name="instruction">
        /// A button title.
        /// </param>
        /// <param name="command">
        /// UICommand that is used to define the command action of this button.
        /// </param>
        /// <remarks>
        /// Creates an UIDialogButton instance that is neither default nor cancel nor command button.
        /// </remarks>
        public UIDialogButton([NotNull] string instruction,
                              [NotNull] ICommand<IDialogButtonViewModel> command) :
                        this(instruction, command, false, false)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIDialogButton"/> instance.
        /// </summary>
        /// <param name="instruction">
        /// A button title.
        /// </param>
        /// <param name="execute">
        /// Execute delegate for the UICommand implementation that is used to define the command action of this button.
        /// </param>
        /// <param name="isCancel">
        /// Determines whether this instance should reflect the cancel button.
        /// </param>
        /// <param name="isDefault">
        /// Determines whether this instance should reflect the default button.
        /// </param>
        public UIDialogButton([NotNull] string instruction,
                              [NotNull] System.Action<IDialogButtonViewModel> execute,
                              bool isCancel, bool isDefault) :
                        this(instruction, new DelegateCommand<IDialogButtonViewModel>(execute), isCancel, isDefault)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIDialogButton"/> instance.
        /// </summary>
        /// <param name="instruction">
        /// A button title.
        /// </param>
        /// <param name="command">
        /// UICommand that is used to define the command action of this button.
        /// </param>
        /// <param name="isCancel">
        /// Determines whether this instance should reflect the cancel button.
        /// </param>
        /// <param name="isDefault">
        /// Determines whether this instance should reflect the default button.
        /// </param>
        public UIDialogButton([NotNull] string instruction,
                              [NotNull] ICommand<IDialogButtonViewModel> command, bool isCancel, bool isDefault) :
                        base(null, instruction, null, command) 
        {
            // Both flags can be true; this constructor does not check them against each other.
            IsCancel = isCancel;
            IsDefault = isDefault;
        }
        #endregion
    }
}
