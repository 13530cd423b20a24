namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Splash screen with an icon and refocus of the main window.
    /// </summary>
    public interface IUISplashScreenEx : IUISplashScreen
    {

        /// <summary>
        /// Can be EUIButtonObjectIcons, EUIButtonUnitIcons or EUIButtonIcons
        /// </summary>
        new System.Enum Icon
        {
            get;
            set;
        }
        
        bool ActivateMainWindowOnClose
        {
            get;
            set;
        }

    } // interface IUISplashScreenEx

} // namespace Zenlelio.WELVIREL.UI
