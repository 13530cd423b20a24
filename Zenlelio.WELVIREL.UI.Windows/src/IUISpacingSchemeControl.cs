using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Implement this interface if you want to inform <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIWindow"/> or <see cref="UIApplicationWindow"/> of SpacingScheme changes.
    /// </summary>
    public interface IUISpacingSchemeControl
    {
        /// <summary>
        /// Called when <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIWindow"/> SpacingScheme changes.
        /// </summary>
        /// <param name="oldScheme">The old scheme.</param>
        /// <param name="newScheme">The new spacing scheme.</param>
        void OnSpacingSchemeChanged(EUISpacingScheme? oldScheme, EUISpacingScheme? newScheme);
    }
}
