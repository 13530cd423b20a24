using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (AssignLicenseActivatableIdViewModel).
    /// </summary>
    public interface IAssignLicenseProductUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        string Name { get; }

        string DisplayVersion { get; }

        /// <summary>
        /// Nullable, because a product may carry no lock criteria.
        /// </summary>
        LicenseLockCriteria? LockCriteria { get; }

        string Id { get; }

        string ActivationSource { get; }

        bool IsValid { get; }

        /// <summary>
        /// Typed as Enum, so any icon enumeration can be returned.
        /// </summary>
        Enum ActivationSourceIcon { get; }

        /// <summary>
        /// Nullable, and null means no validation error is reported.
        /// </summary>
        ILocalizationData? ValidationError { get; }
    }
}
