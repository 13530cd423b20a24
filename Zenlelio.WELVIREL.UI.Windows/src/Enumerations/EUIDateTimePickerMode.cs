using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Picker content; Date is the first member and so the default value.
    /// </summary>
    public enum EUIDateTimePickerMode
    {
        /// <summary>
        /// Only date, default mode
        /// </summary>
        [Description("Only date, default mode")]
        Date,

        /// <summary>
        /// Only time
        /// </summary>
        [Description("Only time")]
        Time,

        /// <summary>
        /// Date and time
        /// </summary>
        [Description("Date and time")]
        DateTime
    }
}
