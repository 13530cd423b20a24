using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Determines the placement of an adorner in UIResizingAdorner
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum EUIAdornerPlacement
    {
        /// <summary>
        /// Inside
        /// </summary>
        Inside,

        /// <summary>
        /// Outside
        /// </summary>
        Outside
    }
}
