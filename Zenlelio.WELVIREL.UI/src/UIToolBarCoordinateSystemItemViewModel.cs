namespace Zenlelio.WELVIREL.UI
{
    #region Using Directives

    using Enumerations;
    #endregion

    /// <summary>
    /// ViewModel of a CoordinateSystem Item in a <see cref="IUIToolBar"/>..
    /// </summary>
    public class UIToolBarCoordinateSystemItemViewModel : UIToolBarItemViewModel, IUIToolBarCoordinateSystemItem
    {
        #region Fields
        
        /// <summary>
        /// Backing field for the Axis property.
        /// </summary>
        private EUICoordinateSystem2DAxis _Axis;
        
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the axis of the coordinate system.
        /// </summary>
        public EUICoordinateSystem2DAxis Axis
        {
            // Setting Axis raises a change notification only through SetProperty.
            get => _Axis;
            set => SetProperty(ref _Axis, value);
        }
        #endregion
    }
}
