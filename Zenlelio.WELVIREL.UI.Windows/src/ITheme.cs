using System;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// The Theme interface.
    /// </summary>
    public interface ITheme : IEquatable<ITheme>
    {
        /// <summary>
        /// Gets the UI settings of the theme.
        /// </summary>
        IUISettings Settings { get; }
        /// <summary>
        /// Gets the base path of the MatCaps.
        /// </summary>
        string MatCapsBasePath { get; }
        /// <summary>
        /// Gets the base path of the cursors.
        /// </summary>
        string CursorsBasePath { get; }
        /// <summary>
        /// Gets the internal colors.
        /// </summary>
        ResourceDictionary InternalColors { get; }
        /// <summary>
        /// Gets the internal effects.
        /// </summary>
        ResourceDictionary InternalEffects { get; }
        /// <summary>
        /// Gets the internal icons.
        /// </summary>
        ResourceDictionary InternalIcon { get; }
        /// <summary>
        /// Gets the internal layer appearances.
        /// </summary>
        ResourceDictionary InternalLayerAppearances { get; }
        /// <summary>
        /// Gets the internal layer spacings.
        /// </summary>
        ResourceDictionary InternalLayerSpacings { get; }
        /// <summary>
        /// Gets the chart resources.
        /// </summary>
        ResourceDictionary Charts { get; }
        /// <summary>
        /// Gets the uri of the public resources.
        /// </summary>
        Uri Public { get; }
    }
}
