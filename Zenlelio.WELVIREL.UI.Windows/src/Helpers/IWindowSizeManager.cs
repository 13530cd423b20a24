/*
 * A UIWindow is bound through RegisterWindow; Unregister takes no window argument.
 */
using System;
using Zenlelio.WELVIREL.UI.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal interface IWindowSizeManager : IDisposable
    {
        void RegisterWindow(UIWindow window);

        void Unregister();
    }
}
