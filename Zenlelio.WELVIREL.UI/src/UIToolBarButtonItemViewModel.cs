namespace Zenlelio.WELVIREL.UI
{
    #region Using Directives

    using System;
    #endregion

    /// <summary>
    /// ViewModel of a Button Item in a <see cref="IUIToolBar"/>.
    /// </summary>
    public class UIToolBarButtonItemViewModel : UIToolBarItemViewModel, IUIToolBarButtonItem
    {
        #region Fields

        /// <summary>
        /// Backing field of Command property.
        /// </summary>
        private System.Windows.Input.ICommand _Command;
        /// <summary>
        /// Backing field of CommandParameter property.
        /// </summary>
        private object _CommandParameter;
        /// <summary>
        /// Backing field of Content property.
        /// </summary>
        private object _Content;
        /// <summary>
        /// Backing field of Icon property.
        /// </summary>
        private Enum _Icon;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets an ICommand that will be exected when the item is selected.
        /// </summary>
        public System.Windows.Input.ICommand Command
        {
            get => _Command;
            // Setting the command alone does not disable the item. The view uses the command's own
            // CanExecute.
            set => SetProperty(ref _Command, value);
        }

        /// <summary>
        /// Gets or sets the command parameter.
        /// </summary>
        public object CommandParameter
        {
            get => _CommandParameter;
            set => SetProperty(ref _CommandParameter, value);
        }

        /// <summary>
        /// Gets or sets the Content of the button.
        /// </summary>
        public object Content
        {
            // Content and Icon are independent, so both may be shown together.
            get => _Content;
            set => SetProperty(ref _Content, value);
        }

        /// <summary>
        /// Gets or sets the image to be displayed on the button along with the content.
        /// </summary>
        public Enum Icon
        {
            get => _Icon;
            set => SetProperty(ref _Icon, value);
        }
        #endregion
    }
}
