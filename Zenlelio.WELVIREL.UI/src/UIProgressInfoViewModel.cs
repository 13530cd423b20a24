using System.Windows.Input;

using Zenlelio.WELVIREL.UI.Properties;

namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Represents a view model for a progress message.
    /// </summary>
    /// <seealso cref="UIProgressMessageViewModel" />
    /// <seealso cref="IUIProgressInfo" />
    public class UIProgressInfoViewModel : UIProgressMessageViewModel, IUIProgressInfo
    {
        #region Private Fields

        private ICommand _CancelCommand;

        private bool _IsCancelling;

        /// <summary>
        /// CancelText starts with the resource text. Copying from a source replaces it with
        /// src.CancelText, even when that value is null.
        /// </summary>
        private string _CancelText = Resources._UIProgressDetails_Cancel_;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UIProgressInfoViewModel"/> class.
        /// </summary>
        public UIProgressInfoViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIProgressInfoViewModel"/> class.
        /// </summary>
        /// <param name="src">A source to copy data from.</param>
        public UIProgressInfoViewModel(IUIProgressInfo src) : base(src)
        {
            // The base constructor has already copied Caption, Instruction and Percentage. Only
            // the cancellation members are copied here.
            if (src != null)
            {
                _CancelCommand = src.CancelCommand;
                _CancelText = src.CancelText;
                _IsCancelling = src.IsCancelling;
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Returns a cancellation command.
        /// </summary>
        /// <value>Default is <c>null</c> for cancellation not supported.</value>
        public ICommand CancelCommand
        {
            // Null means cancellation is not offered.
            get { return _CancelCommand; }
            set { SetProperty(ref _CancelCommand, value); }
        }

        /// <summary>
        /// Returns a cancellation text.
        /// </summary>
        public string CancelText
        {
            get { return _CancelText; }
            set { SetProperty(ref _CancelText, value); }
        }

        /// <summary>
        /// Returns <c>true</c> if cancellation is in progress. Otherwise <c>false</c>.
        /// </summary>
        public bool IsCancelling
        {
            get { return _IsCancelling; }
            // IsCancelling is a plain flag. Nothing here sets it when CancelCommand runs, so
            // whoever owns the command must update it.
            set { SetProperty(ref _IsCancelling, value); }
        }
        #endregion
    }
}
