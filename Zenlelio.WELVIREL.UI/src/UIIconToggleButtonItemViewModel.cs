/*
 * Adds a checked state and a second icon to the icon button item view model, and stores both
 * through the inherited SetProperty, as the base class does for its properties.
 */
using System;

namespace Zenlelio.WELVIREL.UI
{
    public class UIIconToggleButtonItemViewModel : UIIconButtonItemViewModel, IUIIconToggleButtonItem
    {

        public UIIconToggleButtonItemViewModel()
        {
        }

        #region IUIIconToggleButtonItem Implementation

        bool _IsChecked;
        /// <summary>
        /// Gets/Sets the IsChecked Property.
        /// </summary>
        public bool IsChecked
        {
            get => _IsChecked;
            set => SetProperty(ref _IsChecked, value);
        }

        /// <summary>
        /// Kept alongside the base Icon; this class does not choose between the two icons by
        /// IsChecked.
        /// </summary>
        Enum _InactiveIcon;
        /// <summary>
        /// Gets/sets the InactiveIcon of the UIIconToggleButtonItemViewModel
        /// </summary>
        public Enum InactiveIcon
        {
            get => _InactiveIcon;
            set => SetProperty(ref _InactiveIcon, value);
        }

        #endregion

    }
}
