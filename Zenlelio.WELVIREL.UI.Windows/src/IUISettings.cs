using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// The UI Settings interface.
    /// </summary>
    /// <remarks>
    /// This interface defines the UI settings. It is also the ancestor of zenlelio.welvirel controls.
    /// </remarks>
    public interface IUISettings
    {
        /// <summary>
        /// Gets the <see cref="IFontDefinition"/> object for the specified font setting.
        /// </summary>
        /// <value>The font setting.</value>
        IFontDefinition this[EFontSetting fontSetting] { get; }
        /// <summary>
        /// Gets the icon size for the specified icon size key.
        /// </summary>
        /// <value>The icon size.</value>
        double this[EUIIconSizes iconSize] { get; }
    }
}
