/*
 * Contract with a single call that exports a tray service and returns an IDisposable.
 */
using System;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public interface ITrayFactoryServiceContract
    {
        #region Methods

        IDisposable ExportTrayService();

        #endregion Methods
    }
}
