namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Splash screen; it can show on its own thread during start-up.
    /// </summary>
    public interface IUISplashScreen
    {
        void Show();

        void ShowInParallelThread();

        void Close();

        string Header
        {
            get;
            set;
        }

        string Message
        {
            get;
            set;
        }

        bool IsShowAnimation
        {
            get;
            set;
        }

        string VersionText
        {
            get;
            set;
        }

        string CopyrightText
        {
            get;
            set;
        }

        /// <summary>
        /// Whether the user may close the splash screen.
        /// </summary>
        bool IsUserCanClose
        {
            get;
            set;
        }

        /// <summary>
        /// Any image source object.
        /// </summary>
        object BackgroundImage
        {
            get;
            set;
        }

    } // interface IUISplashScreen

} // namespace Zenlelio.WELVIREL.UI
