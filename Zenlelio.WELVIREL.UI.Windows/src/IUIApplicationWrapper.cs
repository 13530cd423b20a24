/*
 * Puts the current WPF application, its thread-access check, dispatcher invocation, main window
 * and active theme behind one interface.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows
{
    internal interface IUIApplicationWrapper
    {
        bool CheckAccess();
        DispatcherOperation BeginInvoke(Delegate method);
        Application Current { get; }
        Window MainWindow { get; }

        EUITheme? ActiveThemeType { get; }
    }
}
