/*
 * Exposes the running WPF Application, its main window, its dispatcher and the active theme
 * through IUIApplicationWrapper, so callers can be given another implementation.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows
{
    internal class UIApplicationWrapper : IUIApplicationWrapper
    {
        public bool CheckAccess()
        {
            // Current is null when no Application exists, and then this call and BeginInvoke throw
            // NullReferenceException, unlike MainWindow.
            return Current.CheckAccess();
        }

        public DispatcherOperation BeginInvoke(Delegate method)
        {
            return Current.Dispatcher.BeginInvoke(method);
        }

        #region Properties

        public Application Current => Application.Current;

        public Window MainWindow => Current?.MainWindow;

        public EUITheme? ActiveThemeType => ApplicationResources.Instance?.ActiveThemeType;

        #endregion
    }
}
