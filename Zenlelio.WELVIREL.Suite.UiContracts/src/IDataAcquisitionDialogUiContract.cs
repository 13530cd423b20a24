using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (DataAcquisitionDialogViewModel).
    /// </summary>
    public interface IDataAcquisitionDialogUiContract : IDataAcquisitionDialog
    {
    }
}
