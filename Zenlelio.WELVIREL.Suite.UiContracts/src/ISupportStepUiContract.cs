/*
 * Declares the support step shown in the main area: commands to collect support data, start remote
 * support and open the customer support page, a flag while data is collected, and device details.
 */
using System.Windows.Input;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (SupportStepViewModel).
    /// </summary>
    public interface ISupportStepUiContract : IMainAreaItem, IStep
    {
        ICommand CollectSupportDataCommand { get; }

        ICommand RemoteSupportCommand { get; }

        bool IsCollectingSupportData { get; }

        ICommand CustomerSupportPageCommand { get; }

        string DeviceModel { get; }

        string OperatingSystem { get; }

        string DeviceType { get; }

        string DeviceTypeHeader { get; }
    }
}
