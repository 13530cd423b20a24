/*
 * Builds message-box buttons that pair an icon, instruction and text with a command run against
 * the owning message box. Standard types get a generic icon, a DEFAULT or CANCEL standard action,
 * and an action that closes the box with the matching result. Custom buttons take their own icon
 * and command. Every command is wrapped so the base notification button can run it with an
 * IUINotification: a message box is passed through unchanged, and a question is adapted into a
 * read-only message-box view. The Command property unwraps the original command again.
 */
namespace Zenlelio.WELVIREL.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Zenlelio.WELVIREL.UI.Enumerations;

    public class UIMessageBoxButton : UINotificationButton, IUIMessageBoxButton
    {
        /// <summary>
        /// Chains through the three-string overload with null instruction and text, so the standard
        /// action is chosen from the type.
        /// </summary>
        public UIMessageBoxButton(EUIMessageBoxButton type)
            : this(type, null, null) { }

        public UIMessageBoxButton(EUIMessageBoxButton type, EUIMessageBoxButtonStandardAction standardAction)
            : this(type, null, null, standardAction) { }

        public UIMessageBoxButton(EUIMessageBoxButton type, string instruction)
            : this(type, instruction, null) { }

        public UIMessageBoxButton(EUIMessageBoxButton type, string instruction, EUIMessageBoxButtonStandardAction standardAction)
            : this(type, instruction, null, standardAction) { }

        /// <summary>
        /// The default standard action is DEFAULT only for OK, YES and RETRY. Every other type,
        /// including NO and CLOSE, defaults to CANCEL.
        /// </summary>
        public UIMessageBoxButton(EUIMessageBoxButton type, string instruction, string text)
            : this(type, instruction, text, type == EUIMessageBoxButton.OK || type == EUIMessageBoxButton.YES || type == EUIMessageBoxButton.RETRY ? EUIMessageBoxButtonStandardAction.DEFAULT : EUIMessageBoxButtonStandardAction.CANCEL) { }

        /// <summary>
        /// Resolves the icon before its own body runs, then overwrites the Type that the chained
        /// constructor set to CUSTOME with the real type. Example: type NO arrives with CANCEL as
        /// standard action from the three-string overload, gets ListItemGeneric as icon, and its
        /// command calls DefaultButtonAction with NO, closing the box with result NO.
        /// </summary>
        public UIMessageBoxButton(EUIMessageBoxButton type, string instruction, string text, EUIMessageBoxButtonStandardAction standardAction)
            : this(ButtonToUIIcons(type), instruction, text, x => DefaultButtonAction(x, type), standardAction)
        {
            if (type == EUIMessageBoxButton.CUSTOME)
                throw new ArgumentException("This constructor overload does not support custom button mode. Please use the constructor with custom icon overrides.", nameof(type));

            this.Type = type;
        }

        /// <summary>
        /// Turns the delegate into a DelegateCommand; for custom buttons the standard action
        /// defaults to NONE.
        /// </summary>
        public UIMessageBoxButton(Enum icon, string instruction, string text, Action<IUIMessageBox> execute, EUIMessageBoxButtonStandardAction standardAction = EUIMessageBoxButtonStandardAction.NONE)
            : this(icon, instruction, text, new DelegateCommand<IUIMessageBox>(execute), standardAction) { }

        /// <summary>
        /// Every constructor ends here: the command is wrapped in CommandWrapper before it reaches
        /// the base button, and Type starts as CUSTOME.
        /// </summary>
        public UIMessageBoxButton(Enum icon, string instruction, string text, ICommand<IUIMessageBox> command, EUIMessageBoxButtonStandardAction standardAction = EUIMessageBoxButtonStandardAction.NONE)
            : base(icon, instruction, text, new CommandWrapper(command))
        {
            this.StandardAction = standardAction;
            this.Type = EUIMessageBoxButton.CUSTOME;
        }

        /// <summary>
        /// Lets a bare EUIMessageBoxButton value stand in for a button. For example, OK becomes a
        /// button with DEFAULT standard action that closes with result OK, while CUSTOME or any
        /// unlisted value throws.
        /// </summary>
        public static implicit operator UIMessageBoxButton(EUIMessageBoxButton bt)
        {
            return new UIMessageBoxButton(bt);
        }

        /// <summary>
        /// Lets the Command property recover the original command from the base button's wrapped
        /// command without exposing the wrapper type.
        /// </summary>
        private interface ICommandWrapper
        {
            ICommand<IUIMessageBox> ParentCommand { get; }
        }

        private class CommandWrapper : ICommand<IUINotification>, ICommandWrapper
        {
            /// <summary>
            /// Presents an IUIQuestion as an IUIMessageBox so message-box commands can run against
            /// questions. Reads forward to the question, setters discard their values except Tag,
            /// and ShowDialog and Close do nothing.
            /// </summary>
            private class QuestionWrapper : IUIMessageBox
            {
                private readonly IUIQuestion _Parent;

                private IList<IUIMessageBoxButton> _Buttons;
                private IList<string> _DetailsExpandedTexts;

                public QuestionWrapper(IUIQuestion parent)
                {
                    this._Parent = parent;
                }

                public bool? ShowDialog() { return default(bool?); }
                public void Close(EUIMessageBoxResult result) { }

                public string Caption { get { return this._Parent.Caption; } set { } }
                public string Instruction { get { return this._Parent.Instruction; } set { } }
                public string Text { get { return this._Parent.Text; } set { } }
                public string QuestionText { get { return this._Parent.QuestionText; } set { } }
                public EUIMessageBoxIcon Icon { get { return this._Parent.Icon; } set { } }
                public Enum CustomIcon { get { return this._Parent.CustomIcon; } set { } }
                public bool IsDetailsExpanded { get { return this._Parent.IsDetailsExpanded; } set { } }
                public string DetailsCollapsedLabel { get { return this._Parent.DetailsCollapsedLabel; } set { } }
                public string DetailsExpandedLabel { get { return this._Parent.DetailsExpandedLabel; } set { } }
                public bool ActivateMainWindowOnClose { get { return false; } set { } }
                public object Tag { get { return (this._Parent as ICommonDialog)?.Tag; } set { if (this._Parent is ICommonDialog commonDialog) commonDialog.Tag = value; } }
                public EUIMessageBoxResult Result { get { return (this._Parent as IUIMessageBox)?.Result ?? EUIMessageBoxResult.NONE; } }

                bool IUIMessageBox.IsDimmed { get { return false; } set { } }
                public object Content { get { return (this._Parent as IUIMessageBox)?.Content; } set { } }
                /// <summary>
                /// Filled on first read from those of the question's buttons that are message-box
                /// buttons, then cached, so later changes to the question's buttons are not seen.
                /// </summary>
                public IList<IUIMessageBoxButton> Buttons { get { return this._Buttons ?? (this._Buttons = this._Parent.Buttons.OfType<IUIMessageBoxButton>().ToList()); } }
                /// <summary>
                /// Reuses the question's sequence when it already is an IList&lt;string&gt;;
                /// otherwise copies it once into a list.
                /// </summary>
                public IList<string> DetailsExpandedTexts { get { return this._DetailsExpandedTexts ?? (this._DetailsExpandedTexts = this._Parent.DetailsExpandedTexts as IList<string> ?? this._Parent.DetailsExpandedTexts.ToList()); } }

                /// <summary>
                /// These explicit interface views read the question directly, without the filtering
                /// or caching above.
                /// </summary>
                IEnumerable<IUINotificationButton> IUINotification.Buttons { get { return this._Parent.Buttons; } }
                IEnumerable<string> IUIQuestion.DetailsExpandedTexts { get { return this._Parent.DetailsExpandedTexts; } }
            }


            public CommandWrapper(ICommand<IUIMessageBox> parentCommand)
            {
                this.ParentCommand = parentCommand;
            }

            public ICommand<IUIMessageBox> ParentCommand { get; }

            public event EventHandler CanExecuteChanged { add { this.ParentCommand.CanExecuteChanged += value; } remove { this.ParentCommand.CanExecuteChanged -= value; } }
            /// <summary>
            /// Converts the parameter before calling the wrapped command through the non-generic
            /// WPF ICommand. A message box passes as is, a question gets a new QuestionWrapper on
            /// each call, and anything else, including null, becomes null.
            /// </summary>
            public bool CanExecute(object parameter) { return ((System.Windows.Input.ICommand)this.ParentCommand).CanExecute(parameter as IUIMessageBox ?? (parameter is IUIQuestion q ? new QuestionWrapper(q) : null)); }
            public void Execute(object parameter) { ((System.Windows.Input.ICommand)this.ParentCommand).Execute(parameter as IUIMessageBox ?? (parameter is IUIQuestion q ? new QuestionWrapper(q) : null)); }
            public void Execute(IUINotification param) { this.Execute((object)param); }
            public bool CanExecute(IUINotification param) { return this.CanExecute((object)param); }
        }


        /// <summary>
        /// Returns the command given to the constructor by unwrapping base.Command, or null when
        /// the base command is not a CommandWrapper.
        /// </summary>
        public ICommand<IUIMessageBox> Command { get { return (base.Command as ICommandWrapper)?.ParentCommand; } }

        public EUIMessageBoxButton Type { get; }
        public EUIMessageBoxButtonStandardAction StandardAction { get; }




        /// <summary>
        /// Only the seven standard types have an icon; any other value, such as CUSTOME, throws.
        /// </summary>
        private static Enum ButtonToUIIcons(EUIMessageBoxButton type)
        {
            switch (type)
            {
                case EUIMessageBoxButton.OK:
                case EUIMessageBoxButton.YES:
                case EUIMessageBoxButton.NO:
                case EUIMessageBoxButton.CANCEL:
                case EUIMessageBoxButton.RETRY:
                case EUIMessageBoxButton.CLOSE:
                case EUIMessageBoxButton.IGNORE:
                    return EUIIconsInternal.ListItemGeneric;
                default:
                    throw new ArgumentException($"Wrong {nameof(UIMessageBoxButton)} type. For the {type} type there is no default icon defined. Please define your custom icon too.");
            }
        }

        /// <summary>
        /// Maps each standard type to the result of the same name and closes the box with it; for a
        /// wrapped question, Close does nothing.
        /// </summary>
        private static void DefaultButtonAction(IUIMessageBox messageBox, EUIMessageBoxButton type)
        {
            if (messageBox == null)
                throw new ArgumentNullException(nameof(messageBox), "MessageBox instance was null");

            switch (type)
            {
                case EUIMessageBoxButton.OK:
                    messageBox.Close(EUIMessageBoxResult.OK);
                    break;
                case EUIMessageBoxButton.YES:
                    messageBox.Close(EUIMessageBoxResult.YES);
                    break;
                case EUIMessageBoxButton.NO:
                    messageBox.Close(EUIMessageBoxResult.NO);
                    break;
                case EUIMessageBoxButton.CANCEL:
                    messageBox.Close(EUIMessageBoxResult.CANCEL);
                    break;
                case EUIMessageBoxButton.RETRY:
                    messageBox.Close(EUIMessageBoxResult.RETRY);
                    break;
                case EUIMessageBoxButton.CLOSE:
                    messageBox.Close(EUIMessageBoxResult.CLOSE);
                    break;
                case EUIMessageBoxButton.IGNORE:
                    messageBox.Close(EUIMessageBoxResult.IGNORE);
                    break;
                default:
                    throw new ArgumentException($"Wrong {nameof(UIMessageBoxButton)} type.");
            }
        }
    }
}
