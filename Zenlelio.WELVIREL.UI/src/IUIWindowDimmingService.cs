/*
 * Dims the main window, or runs given dim and undim actions, and returns an IDisposable handle for
 * each call.
 */
using System;

namespace Zenlelio.WELVIREL.UI
{

    public interface IUIWindowDimmingService
    {
        IDisposable DimMainWindow();

        IDisposable Dim(Action dimAction, Action unDimAction);

    } // interface IUIWindowDimmingService

} // namespace Zenlelio.WELVIREL.UI
