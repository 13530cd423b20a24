/*
 * Header visibility choices for the table; None is zero, so an unset value equals None.
 */
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Provides UITable HeadersVisibility modes
    /// </summary>
    public enum UITableHeadersVisibility
    {
        [Description("No headers are visible")]
        None,

        [Description("Column headers are visible")]
        Column
    }
}
