using System;
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Describes all supported spatial dimensions.
    /// </summary>
    [Flags]
    internal enum EUISpatialDimensions
    {
        /// <summary>
        /// No spatial dimension
        /// </summary>
        [Description("No spatial dimension")]
        None = 0,

        /// <summary>
        /// The spatial dimension 'X'
        /// </summary>
        [Description("The spatial dimension 'X'")]
        X = 1,

        /// <summary>
        /// The spatial dimension 'Y'
        /// </summary>
        [Description("The spatial dimension 'Y'")]
        Y = 2,

        /// <summary>
        /// The spatial dimension 'Z'
        /// </summary>
        [Description("The spatial dimension 'Z'")]
        Z = 4,

        /// <summary>
        /// The spatial dimensions 'X' and 'Y'
        /// </summary>
        [Description("The spatial dimensions 'X' and 'Y'")]
        Plane = X | Y,

        /// <summary>
        /// The spatial dimensions 'X', 'Y' and 'Z'
        /// </summary>
        [Description("The spatial dimensions 'X', 'Y' and 'Z'")]
        Space = X | Y| Z
    }
}
