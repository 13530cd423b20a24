/*
 * Hosts a DialogService on a borderless, transparent, centred 200x200 window that is hidden and
 * kept out of the taskbar. The window is shown only when a splash screen is requested, and Dispose
 * closes it. The splash gets the initialising message, the updater icon and the application name
 * before it is returned in a SplashScreen wrapper. Error and information boxes are OK-only, and
 * the contract methods pass calls straight to the wrapped DialogService.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.Updater.Resources;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Windows;

namespace Zenlelio.WELVIREL.Suite.Updater
{
    [ExcludeFromCodeCoverage]
    internal sealed class SuiteDialogService
        : IDisposable
        , ISuiteMessageBoxDialogServiceContract
    {
        #region Fields

        private readonly Window _Window;
        private readonly IDialogService _DialogService;

        #endregion

        #region Constructors

        public SuiteDialogService()
        {
            // The window starts with hidden visibility and a transparent background, and the
            // DialogService below is built on it.
            _Window = new Window
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Visibility = Visibility.Hidden,
                WindowStyle = WindowStyle.None,
                Background = Brushes.Transparent,
                AllowsTransparency = true,
                ShowInTaskbar = false,
                Width = 200,
                Height = 200,
            };
            _DialogService = new DialogService(_Window);
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            _Window.Close();
        }

        #endregion

        #region Public Methods

        public SplashScreen ShowSplashScreen()
        {
            // The window becomes visible only here, just before the splash screen is created.
            _Window.Show();

            var splashScreen = _DialogService.CreateUISplashScreen();
            splashScreen.Message = Texts.SuiteUpdater_Message_InitializingUpdate;
            splashScreen.Icon = UpdaterIcons.AppIcon;
            splashScreen.Header = Texts.ApplicationName;
            // The splash is started with ShowInParallelThread and returned wrapped, so disposing
            // the wrapper closes it.
            splashScreen.ShowInParallelThread();

            return new SplashScreen(splashScreen);
        }

        public void ShowErrorMessage(string title, string message)
        {
            // The result of the OK-only box is not used.
            _DialogService.ShowUIMessageBox(title, message, EUIMessageBoxButton.OK, EUIMessageBoxIcon.ERROR);
        }

        public void ShowInformationMessage(string title, string message)
        {
            _DialogService.ShowUIMessageBox(title, message, EUIMessageBoxButton.OK, EUIMessageBoxIcon.INFORMATION);
        }

        #endregion

        #region ISuiteMessageBoxDialogServiceContract implementation

        public EUIMessageBoxResult ShowUIMessageBox(string instruction, string text, EUIMessageBoxButton button, EUIMessageBoxIcon icon)
        {
            if (_DialogService is null)
            {
                throw new InvalidOperationException(nameof(DialogService));
            }

            return _DialogService.ShowUIMessageBox(instruction, text, button, icon);
        }

        public IUIMessageBox CreateUIMessageBox()
        {
            if (_DialogService is null)
            {
                throw new InvalidOperationException(nameof(DialogService));
            }

            return _DialogService.CreateUIMessageBox();
        }
        #endregion

    }
}
