namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Defines the converter result
    /// </summary>
    public class UIUserInputFilterResult : IUIUserInputFilterResult
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="UIUserInputFilterResult"/> class.
        /// </summary>
        /// <param name="isValid">specifies the <see cref="IUIUserInputFilterResult"/> is valid or not</param>
        /// <param name="message">message for user when the value is not valid</param>
        public UIUserInputFilterResult(bool isValid, object message)
        {
            // The result is immutable after construction, and any message object is kept as given.
            IsValid = isValid;
            Message = message;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="UIUserInputFilterResult"/> class.
        /// </summary>
        /// <param name="isValid">specifies the <see cref="IUIUserInputFilterResult"/> is valid or not</param>
        public UIUserInputFilterResult(bool isValid)
        {
            // Message stays null when only validity is given.
            IsValid = isValid;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the IsValid
        /// </summary>
        public bool IsValid { get; }

        /// <summary>
        /// Gets the message
        /// </summary>
        public object Message { get; }

        #endregion Properties
    }
}
