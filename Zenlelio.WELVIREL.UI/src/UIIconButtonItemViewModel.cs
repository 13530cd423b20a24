using System;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Bindable state for an icon button. Each setter stores its value through SetProperty from
    /// UIViewModel.
    /// </summary>
    public class UIIconButtonItemViewModel : UIViewModel, IUIIconButtonItem
    {

        public UIIconButtonItemViewModel()
        {
        }

        #region IUIIconButtonItem Implementation

        object _ToolTip;
        /// <summary>
        /// Gets/sets the ToolTip of the IUIIconButtonItem.
        /// </summary>
        public object ToolTip
        {
            get => _ToolTip;
            set => SetProperty(ref _ToolTip, value);
        }

        /// <summary>
        /// Enabled by default. This flag is separate from the Command's own CanExecute.
        /// </summary>
        bool _IsEnabled = true;
        /// <summary>
        /// Gets/sets the IsEnabled of the IUIIconButton.
        /// </summary>
        public bool IsEnabled
        {
            get => _IsEnabled;
            set => SetProperty(ref _IsEnabled, value);
        }

        #endregion

        #region IUICommandItem Implementation

        System.Windows.Input.ICommand _Command;
        /// <summary>
        /// Gets/sets the Command of the UIIconButton.
        /// </summary>
        public System.Windows.Input.ICommand Command
        {
            get => _Command;
            set => SetProperty(ref _Command, value);
        }

        object _CommandParameter;
        /// <summary>
        /// Gets/sets the CommandParameter of the UIIconButton
        /// </summary>
        public object CommandParameter
        {
            get => _CommandParameter;
            set => SetProperty(ref _CommandParameter, value);
        }

        #endregion

        #region IUIIconItem Implementation

        /// <summary>
        /// Typed as Enum, so a value from any icon enumeration can be assigned.
        /// </summary>
        Enum _Icon;
        /// <summary>
        /// Gets/sets the Icon of the UIIconButtonItem
        /// </summary>
        public Enum Icon
        {
            get => _Icon;
            set => SetProperty(ref _Icon, value);
        }


        #endregion

    }
}
