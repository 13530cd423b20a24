using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Implement this interface if you want to inform <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIWindow"/> or <see cref="UIApplicationWindow"/> of Theme and ColorScheme changes.
    /// </summary>
    public interface IUIColorSchemeControl
    {
        /// <summary>
        /// Called when <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIWindow"/> Theme or ColorScheme Changes.
        /// </summary>
        /// <param name="oldScheme">The old scheme.</param>
        /// <param name="newScheme">The new color scheme.</param>
        void OnColorSchemeChanged(EUIColorScheme? oldScheme, EUIColorScheme? newScheme);
    }
}
