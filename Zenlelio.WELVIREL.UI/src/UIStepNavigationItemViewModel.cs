using System;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// ViewModel of a StepNavigation element of a <see cref="IUIStepNavigation"/>.
    /// </summary>
    public class UIStepNavigationItemViewModel : UIViewModel, IUIStepNavigationItem, IEquatable<IUIStepNavigationItem>
    {
        #region Fields

        /// <summary>
        /// Backing field of IsEnabled property.
        /// </summary>
        private bool _IsEnabled;
        /// <summary>
        /// Backing field of Content property.
        /// </summary>
        private object _Content;
        /// <summary>
        /// Backing field of ToolTip property.
        /// </summary>
        private object _ToolTip;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UIStepNavigationItemViewModel"/> type
        /// </summary>
        public UIStepNavigationItemViewModel(object content, bool isEnabled = true)
        {
            // The constructor writes the fields directly, so no change notification is raised
            // during construction.
            _IsEnabled = isEnabled;
            _Content = content;
        }

        #endregion

        #region IEquatable<IUIStepNavigationItem> Implementation

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>Returns true if both instances are equal (as defined by its underlying content).</returns>
        public bool Equals(IUIStepNavigationItem other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Equals(Content, other.Content);
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>Returns true if both instances are equal (as defined by its underlying content).</returns>
        public override bool Equals(object obj)
        {
            // Any object that is not an IUIStepNavigationItem becomes null here and compares
            // unequal.
            var o = obj as IUIStepNavigationItem;
            return Equals(o);
        }

        /// <summary>
        /// Proxy the underlying value's hash code.
        /// </summary>
        /// <returns>Returns a hash code.</returns>
        public override int GetHashCode()
        {
            // Null content hashes to 0, which keeps this consistent with Equals when both contents
            // are null.
            return Content?.GetHashCode() ?? 0;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the tool tip for this item.
        /// </summary>
        public object ToolTip
        {
            get => _ToolTip;
            set => SetProperty(ref _ToolTip, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the item is enabled or not.
        /// </summary>
        public bool IsEnabled
        {
            get => _IsEnabled;
            set => SetProperty(ref _IsEnabled, value);
        }

        /// <summary>
        /// Gets or sets an element content.
        /// </summary>
        public object Content
        {
            // Changing Content changes both equality and the hash code. Do not change it while the
            // item sits in a hashed collection.
            get => _Content;
            set => SetProperty(ref _Content, value);
        }
        #endregion
    }
}
