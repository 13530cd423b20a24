using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ActiveSoftwareInstallationViewModel).
    /// </summary>
    public interface IActiveSoftwareInstallationUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        double StateProgress { get; }

        string? FullVersion { get; }

        string? DisplayMajorVersion { get; }

        object? Header { get; }

        InstallationState InstallationState { get; }

        SoftwareType SoftwareType { get; }
    }
}
