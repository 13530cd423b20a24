/*
 * Adds a step that ties the system dialog service to a window.
 */
using System.Windows;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Views.Services
{
    internal interface ISystemDialogServiceExContract : ISystemDialogServiceContract
    {
        #region Methods

        void Initialize(Window window);

        #endregion
    }
}
