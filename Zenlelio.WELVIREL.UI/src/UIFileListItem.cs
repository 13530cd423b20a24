using System.Windows.Input;

using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Represents a <see cref="IUIFileListItem"/> item's data.
    /// </summary>
    /// <seealso cref="UIViewModel" />
    public class UIFileListItem : UIViewModel, IUIFileListItem
    {
        #region Private Fields

        /// <summary>
        /// Header and Description start as empty strings instead of null, so text bindings have a
        /// value before anything is assigned. The setters still accept null.
        /// </summary>
        private string _Header = string.Empty;

        private string _Description = string.Empty;

        /// <summary>
        /// Icon defaults to EUIIconsInternal.NoType rather than null, so "no icon" is a real enum
        /// value. The property is typed object, so any value can replace it.
        /// </summary>
        private object _Icon = EUIIconsInternal.NoType;

        /// <summary>
        /// The item carries two separate command pairs: Command with CommandParameter, and
        /// DeleteCommand with DeleteCommandParameter. Each parameter belongs to its own command.
        /// </summary>
        private ICommand _Command;

        private object _CommandParameter;

        /// <summary>
        /// DeleteCommand starts null. An item with no delete action simply leaves it unset.
        /// </summary>
        private ICommand _DeleteCommand;

        private object _DeleteCommandParameter;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a header.
        /// </summary>
        public string Header
        {
            get { return _Header; }
            set { SetProperty(ref _Header, value); }
        }

        /// <summary>
        /// Gets or sets a description.
        /// </summary>
        public string Description
        {
            get { return _Description; }
            set { SetProperty(ref _Description, value); }
        }

        /// <summary>
        /// Gets or sets a icon.
        /// </summary>
        public object Icon
        {
            get { return _Icon; }
            set { SetProperty(ref _Icon, value); }
        }

        /// <summary>
        /// Gets or sets a command for the item.
        /// </summary>
        public ICommand Command
        {
            get { return _Command; }
            set { SetProperty(ref _Command, value); }
        }

        /// <summary>
        /// Gets or sets a command parameter for the item.
        /// </summary>
        public object CommandParameter
        {
            get { return _CommandParameter; }
            set { SetProperty(ref _CommandParameter, value); }
        }

        /// <summary>
        /// Gets or sets a delete command for the item.
        /// </summary>
        public ICommand DeleteCommand
        {
            get { return _DeleteCommand; }
            set { SetProperty(ref _DeleteCommand, value); }
        }

        /// <summary>
        /// Gets or sets a delete command parameter for the item.
        /// </summary>
        public object DeleteCommandParameter
        {
            get { return _DeleteCommandParameter; }
            set { SetProperty(ref _DeleteCommandParameter, value); }
        }

        #endregion

    }
}
