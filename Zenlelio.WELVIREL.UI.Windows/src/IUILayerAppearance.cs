using System.ComponentModel;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Interface for layer appearances, that can be used on a <see cref="UIWindow"/>, <see cref="UIDialog"/> or similar.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IUILayerAppearance
    {
        /// <summary>
        /// Gets the light appearance.
        /// </summary>
        UIBrushDefinition Light { get; }

        /// <summary>
        /// Gets the dark appearance.
        /// </summary>
        UIBrushDefinition Dark { get; }
    }
}
