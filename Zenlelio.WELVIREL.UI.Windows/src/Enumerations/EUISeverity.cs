namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Determines the severity
    /// </summary>
    public enum EUISeverity
    {
        /// <summary>
        /// Severity None
        /// </summary>
        None,

        /// <summary>
        /// Severity Warning
        /// </summary>
        Warning,

        /// <summary>
        /// Severity Error
        /// </summary>
        Error
    }
}
