using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Represents a view model for a message.
    /// </summary>
    /// <seealso cref="UIMessageViewModel" />
    /// <seealso cref="IUINotification" />
    public class UINotificationViewModel : UIMessageViewModel, IUINotification
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UINotificationViewModel"/> class.
        /// </summary>
        public UINotificationViewModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UINotificationViewModel"/> class.
        /// </summary>
        /// <param name="src">A source to copy data from.</param>
        public UINotificationViewModel(IUINotification src) : base(src)
        {
            // A null source gets an empty button list. Either way, Buttons is never null
            // afterwards.
            if (src == null)
            {
                Buttons = new ObservableCollection<IUINotificationButton>();
            }
            else
            {
                // The button references are copied into a new collection, so later additions here
                // do not reach src. A null src.Buttons makes the ObservableCollection constructor
                // throw ArgumentNullException.
                Buttons = new ObservableCollection<IUINotificationButton>(src.Buttons);
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Returns a list of buttons.
        /// </summary>
        public IList<IUINotificationButton> Buttons { get; }

        /// <summary>
        /// The interface exposes the same list as a read-only enumerable. Callers holding the class
        /// type can still add or remove buttons through the IList.
        /// </summary>
        IEnumerable<IUINotificationButton> IUINotification.Buttons
        {
            get { return Buttons; }
        }

        #endregion
    }
}
