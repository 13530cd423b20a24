using System;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Determines the type of selection
    /// </summary>
    public enum EUICoverFlowSelectionMode
    {
        /// <summary>
        /// Single selection
        /// </summary>
        Single,
        /// <summary>
        /// Extended selection
        /// </summary>
        Extended
    }
}
