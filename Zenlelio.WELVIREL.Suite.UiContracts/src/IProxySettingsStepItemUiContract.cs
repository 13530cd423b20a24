/*
 * Declares the proxy settings page: no, system or manual proxy, with address, port and optional
 * user credentials, plus the state of the internet connection check.
 */
using System.Security;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ProxySettingsStepItemViewModel).
    /// </summary>
    public interface IProxySettingsStepItemUiContract : ISettingsStepItem
    {
        /// <summary>
        /// The password is set as a plain string but read back only as a SecureString, so the
        /// contract offers no string property for a view to bind to.
        /// </summary>
        void SetProxyUserPassword(string password);

        SecureString GetProxyUserPassword();

        bool IsNoProxy { get; set; }

        bool IsSystemProxy { get; set; }

        bool IsManualProxy { get; set; }

        string ProxyAddress { get; set; }

        int ProxyPort { get; set; }

        bool UseProxyAuthentication { get; set; }

        string ProxyUserName { get; set; }

        bool IsCheckingConnection { get; }

        NetworkState InternetConnectionState { get; }

        bool IsInternetAvailable { get; }
    }
}
