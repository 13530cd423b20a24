using System.Windows.Input;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (AvailableSolutionItemViewModel).
    /// </summary>
    public interface IAvailableSolutionUiContract : ISolutionUiContract
    {
        bool IsRefreshingLicense { get; }

        bool IsProFunctionality { get; }

        bool IsTrialOrProFunctionality { get; }

        string LicenseName { get; }

        string LicenseDescription { get; }

        /// <summary>
        /// Version is a string here, unlike the Version type that IAvailableSoftwareUiContract
        /// exposes.
        /// </summary>
        string Version { get; }

        bool IsUpdating { get; }

        bool IsInstalled { get; }

        /// <summary>
        /// Update progress is a double, and its range is set by the implementation.
        /// </summary>
        double UpdateProgress { get; }

        ILicenseButtonsUiContract LicenseButtons { get; }

        ICommand OpenSolutionCommand { get; }

        string Id { get; }
    }
}
