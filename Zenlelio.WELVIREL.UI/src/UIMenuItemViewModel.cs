using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Represents a view model for a MenuItem.
    /// </summary>
    /// <seealso cref="UIViewModel" />
    /// <seealso cref="IUIMenuItem" />
    public class UIMenuItemViewModel : UIViewModel, IUIMenuItem, IUIAutomationId
    {
        #region Private Fields

        /// <summary>
        /// Menu items start enabled, as the separator does.
        /// </summary>
        private bool _IsEnabled = true;

        private object _ToolTip;

        /// <summary>
        /// Header starts as an empty string rather than null, so a new item has a header value
        /// before one is set.
        /// </summary>
        private object _Header = string.Empty;

        private bool _IsHidden;

        /// <summary>
        /// IsChecked can be set whether or not IsCheckable is true. The two flags are not linked
        /// here.
        /// </summary>
        private bool _IsChecked;

        private bool _IsCheckable;

        /// <summary>
        /// InputGestureText is display text only. Nothing here registers a key binding for it.
        /// </summary>
        private string _InputGestureText;

        /// <summary>
        /// AutomationId comes from IUIAutomationId and starts null until assigned.
        /// </summary>
        private string _AutomationId;

        /// <summary>
        /// ItemsSource holds child menu entries typed as IUIMenuGenericItem, so separators and
        /// items can be mixed. It starts null, meaning the item has no children until a sequence is
        /// assigned.
        /// </summary>
        private IEnumerable<IUIMenuGenericItem> _ItemsSource;

        private object _CommandParameter;

        /// <summary>
        /// Command starts null. An item used only as a submenu parent can leave it unset.
        /// </summary>
        private ICommand _Command;

        /// <summary>
        /// Icon is any enum value and starts null. UIMenuToggleIconItemViewModel adds a second icon
        /// for the active state.
        /// </summary>
        private Enum _Icon;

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
        /// Gets or sets content for the header item.
        /// </summary>
        public object Header
        {
            get { return _Header; }
            set { SetProperty(ref _Header, value); }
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
        /// Gets or sets a custom icon.
        /// </summary>
        public Enum Icon
        {
            get { return _Icon; }
            set { SetProperty(ref _Icon, value); }
        }

        /// <summary>
        /// Gets or sets an enumeration of children.
        /// </summary>
        public IEnumerable<IUIMenuGenericItem> ItemsSource
        {
            get { return _ItemsSource; }
            set { SetProperty(ref _ItemsSource, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the item is checked or not.
        /// </summary>
        public bool IsChecked
        {
            get { return _IsChecked; }
            set { SetProperty(ref _IsChecked,  value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the item can be checked or not.
        /// </summary>
        public bool IsCheckable
        {
            get { return _IsCheckable; }
            set { SetProperty(ref _IsCheckable, value); }
        }

        /// <summary>
        /// Gets or sets a text description of keyboard shortcut for this item.
        /// </summary>
        public string InputGestureText
        {
            get { return _InputGestureText; }
            set { SetProperty(ref _InputGestureText, value); }
        }

        /// <summary>
        /// Gets or sets an automation idenitifier.
        /// </summary>
        public string AutomationId
        {
            get { return _AutomationId; }
            set { SetProperty(ref _AutomationId, value); }
        }

        #endregion
    }
}
