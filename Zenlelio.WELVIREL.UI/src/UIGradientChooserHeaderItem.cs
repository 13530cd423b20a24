using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Represents a <see cref="IUIGradientChooserHeaderItem"/> item's data.
    /// </summary>
    /// <seealso cref="UIViewModel" />
    public sealed class UIGradientChooserHeaderItem : UIViewModel, IUIGradientChooserHeaderItem
    {
        #region Private Fields
        
        /// <summary>
        /// Unlike the brush item, a header item starts with IsEnabled false. It also starts with
        /// IsExpandable and IsExpanded false.
        /// </summary>
        private object _ToolTip;

        private bool _IsEnabled;

        /// <summary>
        /// IsExpanded and IsExpandable are stored independently. Setting IsExpanded true on a
        /// non-expandable header is not blocked here.
        /// </summary>
        private bool _IsExpanded;

        private bool _IsExpandable;

        private object _Header;

        /// <summary>
        /// Children are typed as IUIGradientChooserItem, so a header can hold brush items or
        /// further headers implementing that interface.
        /// </summary>
        private IEnumerable<IUIGradientChooserItem> _ItemsSource;

        #endregion

        #region Public Constructors


        /// <summary>
        /// Initializes a new instance of the <see cref="UIGradientChooserHeaderItem"/> class.
        /// </summary>
        /// <seealso cref="UIViewModel" />
        public UIGradientChooserHeaderItem()
        {
            // ItemsSource starts as an empty ObservableCollection, so children can be added
            // without first assigning a list. This assignment writes the field directly, before
            // any binding exists.
            this._ItemsSource = new ObservableCollection<IUIGradientChooserItem>();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a tooltip for the item.
        /// </summary>
        [Description("Gets or sets a tooltip for the item.")]
        [Category("UI")]
        public object ToolTip
        {
            get { return _ToolTip; }
            set { SetProperty(ref _ToolTip, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the item is enabled or not.
        /// </summary>
        [Description("Gets or sets a value that indicates whether the item is enabled or not.")]
        [Category("UI")]
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { SetProperty(ref _IsEnabled, value); }
        }

        /// <summary>
        /// Gets or sets content for the header section.
        /// </summary>
        [Description("Gets or sets content for the header section.")]
        [Category("UI")]
        public object Header
        {
            get { return _Header; }
            set { SetProperty(ref _Header, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the item is expandable or not.
        /// </summary>
        [Description("Gets or sets a value that indicates whether the item is expandable or not.")]
        [Category("UI")]
        public bool IsExpandable
        {
            get { return _IsExpandable; }
            set { SetProperty(ref _IsExpandable, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the item is expanded or not.
        /// </summary>
        [Description("Gets or sets a tooltip for the item.")]
        [Category("UI")]
        public bool IsExpanded
        {
            get { return _IsExpanded; }
            set { SetProperty(ref _IsExpanded, value); }
        }

        /// <summary>
        /// Gets or sets an enumeration of children.
        /// </summary>
        [Description("Gets or sets an enumeration of children.")]
        [Category("UI")]
        public IEnumerable<IUIGradientChooserItem> ItemsSource
        {
            get { return _ItemsSource; }
            // Assigning ItemsSource replaces the whole child sequence. The setter accepts null,
            // and any IEnumerable, which need not be observable.
            set { SetProperty(ref _ItemsSource, value); }
        }

        #endregion
    }
}
