/*
 * Extends the dialog service contract with a settable IDialogService property.
 */
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public interface ISuiteDialogServiceExContract : ISuiteDialogServiceContract
    {
        #region Properties

        IDialogService DialogService { get; set; }

        #endregion Properties
    }
}
