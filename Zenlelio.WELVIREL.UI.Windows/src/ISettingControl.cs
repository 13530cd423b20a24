namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Defines, that the <see cref="UIWindow"/>, <see cref="UIApplicationWindow"/> or <see cref="UIDialog"/> can handle UISettings changes.
    /// </summary>
    public interface ISettingControl
    {
        /// <summary>
        /// Called when UISettings are changed on a <see cref="UIWindow"/>, <see cref="UIApplicationWindow"/> or <see cref="UIDialog"/>.
        /// </summary>
        void OnSettingsChanged(IUISettings oldSettings, IUISettings newSettings);
    }
}
