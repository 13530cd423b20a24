using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Where items sit relative to the panel geometry edge; Stretch spans from the center to the
    /// edge.
    /// </summary>
    public enum EUIEdgeAlignment
    {
        /// <summary>
        /// Items placed on the edge of panels geometry.
        /// </summary>
        [Description("Items placed on the edge of panels geometry.")]
        Center,

        /// <summary>
        /// Items placed inside of panels geometry.
        /// </summary>
        [Description("Items placed inside of panels geometry.")]
        Inside,

        /// <summary>
        /// Items placed outside of panels geometry.
        /// </summary>
        [Description("Items placed outside of panels geometry.")]
        Outside,

        /// <summary>
        /// Items placed stretched between center and edge of close contour geometry.
        /// </summary>
        [Description("Items placed stretched between center and edge of close contour geometry.")]
        Stretch
    }
}
