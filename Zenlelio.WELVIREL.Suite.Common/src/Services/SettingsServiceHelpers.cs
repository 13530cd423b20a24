/*
 * Reads and writes proxy settings and a legacy verification flag as named values under one fixed
 * Settings subkey, using the registry service's CurrentUser and LocalMachine views. Each public
 * method checks its arguments for null, then goes through three private accessors that fall back
 * to a given default when a value is absent. The proxy password is kept apart from the other proxy
 * fields: it is stored encrypted as bytes and is not touched by GetProxySettings or
 * SetProxySettings. Reading the password can also write it, because a value that only decrypts on
 * the fallback path is re-encrypted and stored again.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Common.Services;

[ExcludeFromCodeCoverage]
public static class SettingsServiceHelpers
{
    /// <summary>
    /// These defaults match the initial values of ProxySettings, and DEFAULT_PORT is also the
    /// fallback when no port value is stored.
    /// </summary>
    public const ProxyType DEFAULT_PROXY_TYPE = ProxyType.SYSTEM_PROXY;

    public const bool DEFAULT_USE_PROXY_AUTHENTICATION = false;

    public const int DEFAULT_PORT = 80;

    /// <summary>
    /// Returns an empty SecureString, never null, when no password is stored or it cannot be
    /// decrypted, so callers need not check for null.
    /// </summary>
    public static SecureString GetProxyUserPassword(IRegistryServiceContract registryService, IDataEncryptionServiceContract dataEncryptionService, ITelemetryLogger telemetryLogger = null)
    {
        ArgumentNullException.ThrowIfNull(registryService);
        ArgumentNullException.ThrowIfNull(dataEncryptionService);

        // The fallback is string.Empty, so a missing value fails the byte[] pattern and takes the
        // else branch, as does a stored value of any other type.
        if (GetSettingFromCurrentUser(registryService, SettingsKeys.CurrentUser.SETTING_PROXY_USER_PASSWORD, string.Empty) is byte[] data)
        {
            string decryptedData = dataEncryptionService.Decrypt(data);

            // A null result marks a failed decryption and triggers the retry with the second
            // argument set to true.
            if (decryptedData == null)
            {
                // Migration scenario: data is still encrypted with LocalMachine scope
                decryptedData = dataEncryptionService.Decrypt(data, true);

                if (decryptedData == null)
                {
                    // Logs only when a logger was passed; with the default null the failure
                    // returns silently.
                    telemetryLogger?.LogError(TelemetryEventIds.DataEncryptionId, $"Decryption of proxy info from registry failed");

                    return new SecureString();
                }

                // Migrate data to CurrentUser scope
                SetProxyUserPassword(registryService, dataEncryptionService, decryptedData);
            }

            return decryptedData.ToSecureString();
        }
        else
        {
            return new SecureString();
        }
    }

    /// <summary>
    /// Throws on a null password, but an empty string is still encrypted and stored.
    /// </summary>
    public static void SetProxyUserPassword(IRegistryServiceContract registryService, IDataEncryptionServiceContract dataEncryptionService, string password)
    {
        ArgumentNullException.ThrowIfNull(registryService);
        ArgumentNullException.ThrowIfNull(dataEncryptionService);
        ArgumentNullException.ThrowIfNull(password);

        byte[] encryptedData = dataEncryptionService.Encrypt(password);

        SetSettingInCurrentUser(registryService, SettingsKeys.CurrentUser.SETTING_PROXY_USER_PASSWORD, encryptedData);
    }

    public static ProxySettings GetProxySettings(IRegistryServiceContract registryService)
    {
        ArgumentNullException.ThrowIfNull(registryService);

        // Each field is read on its own. Enum.Parse throws unless the stored mode is a ProxyType
        // name, the port cast throws unless a stored port is an int, and bool.Parse needs a string
        // such as "True" or "false". With nothing stored, the result is SYSTEM_PROXY, an empty
        // address, port 80, no authentication and an empty user name.
        ProxySettings proxySettings = new()
        {
            Type = Enum.Parse<ProxyType>((string)GetSettingFromCurrentUser(registryService, SettingsKeys.CurrentUser.SETTING_PROXY_MODE, ProxyType.SYSTEM_PROXY.ToString())),
            Address = (string)GetSettingFromCurrentUser(registryService, SettingsKeys.CurrentUser.SETTING_PROXY_ADDRESS, string.Empty),
            Port = (int)GetSettingFromCurrentUser(registryService, SettingsKeys.CurrentUser.SETTING_PROXY_PORT, DEFAULT_PORT),
            UseProxyAuthentication = bool.Parse((string)GetSettingFromCurrentUser(registryService, SettingsKeys.CurrentUser.SETTING_USE_PROXY_AUTHENTICATION, false.ToString(System.Globalization.CultureInfo.InvariantCulture))),
            ProxyUserName = GetProxyUserName(registryService)
        };

        return proxySettings;
    }

    public static void SetProxySettings(IRegistryServiceContract registryService, ProxySettings value)
    {
        ArgumentNullException.ThrowIfNull(registryService);
        ArgumentNullException.ThrowIfNull(value);

        // These are five separate writes with no rollback, so if one throws, the values already
        // written stay. The password is not in ProxySettings and must be saved through
        // SetProxyUserPassword.
        SetSettingInCurrentUser(registryService, SettingsKeys.CurrentUser.SETTING_PROXY_MODE, value.Type);
        SetSettingInCurrentUser(registryService, SettingsKeys.CurrentUser.SETTING_PROXY_USER_NAME, value.ProxyUserName);
        SetSettingInCurrentUser(registryService, SettingsKeys.CurrentUser.SETTING_USE_PROXY_AUTHENTICATION, value.UseProxyAuthentication);
        SetSettingInCurrentUser(registryService, SettingsKeys.CurrentUser.SETTING_PROXY_ADDRESS, value.Address);
        SetSettingInCurrentUser(registryService, SettingsKeys.CurrentUser.SETTING_PROXY_PORT, value.Port);
    }

    public static string GetProxyUserName(IRegistryServiceContract registryService)
    {
        ArgumentNullException.ThrowIfNull(registryService);

        return (string)GetSettingFromCurrentUser(registryService, SettingsKeys.CurrentUser.SETTING_PROXY_USER_NAME, string.Empty);
    }

    public static bool GetUseLegacyFileVerification(IRegistryServiceContract registryService)
    {
        ArgumentNullException.ThrowIfNull(registryService);

        // The default here is null, so a missing value yields null.
        object value = GetSettingFromLocalMachine(registryService, SettingsKeys.LocalMachine.SETTING_USE_LEGACY_FILE_VERIFICATION, default);

        // Only a value whose text is exactly "1" counts as true: a stored 1 gives true, while
        // "true", 0 or a missing value give false.
        return value?.ToString() == "1";
    }

    private static void SetSettingInCurrentUser(IRegistryServiceContract registryService, string keyName, object value)
    {
        registryService.CurrentUser.SetValue(@"SOFTWARE\Zenlelio\QualitySuite\Settings", keyName, value);
    }

    private static object GetSettingFromCurrentUser(IRegistryServiceContract registryService, string keyName, object defaultValue)
    {
        // The ?? keeps the default even if the registry service returns null for a missing value
        // instead of the fallback it was given.
        return registryService.CurrentUser.GetValue(@"SOFTWARE\Zenlelio\QualitySuite\Settings", keyName, defaultValue) ?? defaultValue;
    }

    private static object GetSettingFromLocalMachine(IRegistryServiceContract registryService, string keyName, object defaultValue)
    {
        // Uses the same lookup as GetSettingFromCurrentUser but through LocalMachine, and here
        // serves only the legacy file verification flag.
        return registryService.LocalMachine.GetValue(@"SOFTWARE\Zenlelio\QualitySuite\Settings", keyName, defaultValue) ?? defaultValue;
    }
}
