/*
 * Adds GetView, which returns a FrameworkElement for a view model and optional region ids.
 */
using System.Windows;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public interface ISimpleComponentModelServiceViewInternalContract : ISimpleComponentModelServiceContract
    {
        #region Methods

        FrameworkElement GetView(object viewModel, params object[] regionIds);

        #endregion Methods
    }
}
