using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ActivatableProductViewModel).
    /// </summary>
    public interface IActivatedProductUiContract : System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        ILocalizationData Header { get; }

        IThreadSafeObservableCollection<IActivationLogMessageUiContract> Messages { get; }

        /// <summary>
        /// Settable here, unlike the read-only state on the wizard item contract.
        /// </summary>
        LicenseActionState ActivationState { get; set; }

        string Id { get; }

        /// <summary>
        /// Exposes both a string Id and a Guid; this contract does not tie one to the other.
        /// </summary>
        Guid Guid { get; }
    }
}
