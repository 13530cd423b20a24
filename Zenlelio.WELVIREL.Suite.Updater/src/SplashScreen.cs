/*
 * Wraps an IUISplashScreenEx so callers can change its message and close it by disposing the
 * wrapper, for example in a using block.
 */
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Updater
{
    internal sealed class SplashScreen : IDisposable
    {
        #region Fields

        private readonly IUISplashScreenEx _SplashScreen;

        #endregion

        #region Constructors

        internal SplashScreen(IUISplashScreenEx splashScreen)
        {
            // A null splash screen is rejected here, so the other members never check for it.
            _SplashScreen = splashScreen ?? throw new ArgumentNullException(nameof(splashScreen));
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            _SplashScreen.Close();
        }

        #endregion

        #region Public Methods

        public void SetMessage(string message)
        {
            _SplashScreen.Message = message;
        }

        #endregion
    }
}
