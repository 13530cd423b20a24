namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// ViewModel of a DropDownRadioButton Item element in a <see cref="IUIToolBar"/>.
    /// </summary>
    public class UIToolBarDropDownRadioButtonItemViewModel : UIToolBarDropDownToggleButtonItemViewModel, IUIToolBarDropDownRadioButtonItem
    {
        #region Fields

        /// <summary>
        /// Backing field of GroupName property.
        /// </summary>
        private string _GroupName;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the group to which this RadioButton DropDownItem belongs.
        /// </summary>
        public string GroupName
        {
            // Items sharing a GroupName are meant to be mutually exclusive. Nothing in this class
            // enforces that.
            get => _GroupName;
            set => SetProperty(ref _GroupName, value);
        }
        #endregion
    }
}
