using System;
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Determines the placement of an adorner in UIResizingAdorner
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("This enum is no longer supported. (Functionality will be removed with version 15.0)")]
    public enum EUIResizingAdornerPlacement
    {
        /// <summary>
        /// LeftTop
        /// </summary>
        LeftTop,

        /// <summary>
        /// LeftBottom
        /// </summary>
        LeftBottom,

        /// <summary>
        /// RightTop
        /// </summary>
        RightTop,

        /// <summary>
        /// RightBottom
        /// </summary>
        RightBottom,

        /// <summary>
        /// Top
        /// </summary>
        Top,

        /// <summary>
        /// Bottom
        /// </summary>
        Bottom,

        /// <summary>
        /// Left
        /// </summary>
        Left,

        /// <summary>
        /// Right
        /// </summary>
        Right
    }
}
