using System;
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Represents a view model for one item of a drop-down item control.
    /// </summary>
    /// <seealso cref="UIViewModel" />
    /// <seealso cref="IUIDropDownItem" />
    public class UIDropDownItemViewModel : UIViewModel, IUIDropDownItem
    {
        #region Private Fields

        /// <summary>
        /// Items start enabled. A freshly constructed item is usable without setting this.
        /// </summary>
        private bool _IsEnabled = true;

        /// <summary>
        /// ToolTip is object, so it can hold a string or any other displayable content.
        /// </summary>
        private object _ToolTip;

        /// <summary>
        /// The icon is any enum value, leaving the icon set open. Null means no icon is set.
        /// </summary>
        private Enum _Icon = null;

        private object _Content;

        /// <summary>
        /// IsHidden and IsEnabled are independent. A hidden item can still report itself as
        /// enabled.
        /// </summary>
        private bool _IsHidden;

        /// <summary>
        /// Command starts null and nothing here checks for it. Invoking the item with no command
        /// assigned runs nothing from this class.
        /// </summary>
        private ICommand _Command;

        /// <summary>
        /// CommandParameter is stored next to Command and is not passed to it here. Whatever
        /// executes the command supplies it.
        /// </summary>
        private object _CommandParameter;

        /// <summary>
        /// IsSelected is a plain flag. This class does not enforce single selection across sibling
        /// items.
        /// </summary>
        private bool _IsSelected;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a tooltip for the item.
        /// </summary>
        public object ToolTip
        {
            get { return _ToolTip; }
            set { SetProperty(ref _ToolTip, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the item is enabled or not.
        /// </summary>
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { SetProperty(ref _IsEnabled,  value); }
        }

        /// <summary>
        /// Gets or sets an icon for the item.
        /// </summary>
        public Enum Icon
        {
            get { return _Icon; }
            set { SetProperty(ref _Icon, value); }
        }

        /// <summary>
        /// Gets or sets content for text displaying.
        /// </summary>
        public object Content
        {
            get { return _Content; }
            set { SetProperty(ref _Content, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the item is hidden or not.
        /// </summary>
        public bool IsHidden
        {
            get { return _IsHidden; }
            set { SetProperty(ref _IsHidden, value); }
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
        /// Gets or sets a parameter for the command.
        /// </summary>
        public object CommandParameter
        {
            get { return _CommandParameter; }
            set { SetProperty(ref _CommandParameter, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the item is selected or not.
        /// </summary>
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { SetProperty(ref _IsSelected, value); }
        }

        #endregion
    }
}
