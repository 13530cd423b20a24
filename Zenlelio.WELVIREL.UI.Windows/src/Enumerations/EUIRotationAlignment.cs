using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// How items are rotated relative to the panel edge; None leaves their render transform
    /// unchanged, and the other members name the item side that faces the edge.
    /// </summary>
    public enum EUIRotationAlignment
    {
        /// <summary>
        /// Render transformation of items will be not modified.
        /// </summary>
        [Description("Render transformation of items will be not modified.")]
        None,

        /// <summary>
        /// Items are rotated with top sides to the edge of panels geometry.
        /// </summary>
        [Description("Items are rotated with top sides to the edge of panels geometry.")]
        Top,

        /// <summary>
        /// Items are rotated with bottom sides to the edge of panels geometry.
        /// </summary>
        [Description("Items are rotated with bottom sides to the edge of panels geometry.")]
        Bottom,

        /// <summary>
        /// Items are rotated with left sides to the edge of panels geometry.
        /// </summary>
        [Description("Items are rotated with left sides to the edge of panels geometry.")]
        Left,

        /// <summary>
        /// Items are rotated with right sides to the edge of panels geometry.
        /// </summary>
        [Description("Items are rotated with right sides to the edge of panels geometry.")]
        Right
    }
}
