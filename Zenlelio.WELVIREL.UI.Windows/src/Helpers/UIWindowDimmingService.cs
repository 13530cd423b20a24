/*
 * Hands out disposable tokens that dim when created and undim when disposed, so a using block
 * bounds the dimmed period. The main window is dimmed through its IsDimmed flag, or the caller
 * supplies its own actions.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    using System;

    using Zenlelio.WELVIREL.UI.Windows.Controls;

    public class UIWindowDimmingService : IUIWindowDimmingService
    {
        private readonly UIWindow _MainWindow;

        public UIWindowDimmingService(UIWindow mainWindow)
        {
            _MainWindow = mainWindow ?? throw new ArgumentNullException(nameof(mainWindow));
        }

        /// <summary>
        /// Dims the UI of the <see cref="MainWindow"/>
        /// </summary>
        public IDisposable DimMainWindow()
        {
            return new Dimmer(() => _MainWindow.IsDimmed = true, () => _MainWindow.IsDimmed = false);
        }

        /// <summary>
        /// Dims the UI according to the given action
        /// </summary>
        public IDisposable Dim(Action dimAction, Action unDimAction)
        {
            return new Dimmer(dimAction, unDimAction);
        }

        private class Dimmer : IDisposable
        {
            private readonly Action _OnDispose;

            public Dimmer(Action dimAction, Action unDimAction)
            {
                // The dim action runs at once in the constructor, and a null action is skipped.
                // Each Dispose call runs the undim action again.
                dimAction?.Invoke();
                _OnDispose = unDimAction;
            }

            public void Dispose()
            {
                _OnDispose?.Invoke();
            }
        }
    }
}
