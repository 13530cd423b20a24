/*
 * Turns strings into Windows DPAPI blobs bound to the current user, and turns them back. The same
 * applies to login data, cookie collections and Azure AD settings, which are first serialized to
 * JSON with Json.NET. Every Encrypt* overload funnels into Encrypt, and every Decrypt* overload
 * funnels into Decrypt and then deserializes. Both directions share the entropy computed once in
 * the constructor, so a blob only opens for the same Windows account with matching entropy.
 * Failures are not thrown to callers: they are logged and turned into null.
 */
using System;
using System.ComponentModel.Composition;
using System.Net;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

[Export(typeof(IDataEncryptionServiceContract))]
internal class DataEncryptionService : IDataEncryptionServiceContract
{
    /// <summary>
    /// Secondary DPAPI entropy. It holds the UTF-8 bytes of the user's SID string, or of the
    /// account name when no SID is available, and must be identical for Protect and Unprotect.
    /// </summary>
    private readonly byte[] _AdditionalEntropy;
    private readonly ILogger<DataEncryptionService> _Logger;
    private readonly ITelemetryLogger<DataEncryptionService> _TelemetryLogger;

    [ImportingConstructor]
    public DataEncryptionService(
        [Import] ILoggerFactory loggerFactory,
        [Import] ITelemetryLoggerFactory telemetryLoggerFactory)
    {
        // WindowsIdentity.GetCurrent is read once here, so the entropy reflects the account that
        // was running the process when the service was constructed.
        _AdditionalEntropy = Encoding.UTF8.GetBytes(WindowsIdentity.GetCurrent().User?.ToString() ?? WindowsIdentity.GetCurrent().Name);
        _TelemetryLogger = new TelemetryLogger<DataEncryptionService>(telemetryLoggerFactory);

        _Logger = new Logger<DataEncryptionService>(loggerFactory);
        _Logger.LogTrace("Service is started");
    }

    public byte[] Encrypt(string data)
    {
        // Only null short-circuits. An empty string is still protected into a non-empty blob, and
        // decrypting that blob gives back an empty string.
        if (data == null)
            return null;

        _Logger.LogTrace("Encrypting data...");

        try
        {
            // CurrentUser scope ties the key to the Windows profile, so another account cannot
            // unprotect the result even with the same entropy.
            return ProtectedData.Protect(Encoding.UTF8.GetBytes(data), _AdditionalEntropy, DataProtectionScope.CurrentUser);
        }
        catch (Exception e)
        {
            _Logger.LogError(e, "The encryption of the data has failed");
            _TelemetryLogger.LogError(e, "The encryption of the data has failed");
            return null;
        }
    }

    public byte[] EncryptLoginData(OpenIdLoginData loginData)
    {
        if (loginData == null)
            return null;

        var serializedData = JsonConvert.SerializeObject(loginData);
        return Encrypt(serializedData);
    }

    public byte[] EncryptCookies(CookieCollection cookies)
    {
        if (cookies == null)
            return null;

        var serializedData = JsonConvert.SerializeObject(cookies);
        return Encrypt(serializedData);
    }

    public byte[] EncryptAzureAdConfig(IAzureAdConfig config)
    {
        if (config == null)
            return null;

        var serializedData = JsonConvert.SerializeObject(config);
        return Encrypt(serializedData);
    }

    /// <summary>
    /// Tries the SID-based entropy first. When that fails and tryLegacy is set, it retries with
    /// account-name entropy. It returns null for a null or empty input, or when every attempt
    /// fails.
    /// </summary>
    public string Decrypt(byte[] encryptedData, bool tryLegacy = true)
    {
        if (encryptedData == null || encryptedData.Length == 0)
            return null;

        string resultString;

        try
        {
            try
            {
                var clearData = ProtectedData.Unprotect(encryptedData, _AdditionalEntropy, DataProtectionScope.CurrentUser);
                resultString = Encoding.UTF8.GetString(clearData);
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "The decryption of the data has failed");
                // With tryLegacy, the telemetry report is held back because the fallback below may
                // still succeed. Only a failed fallback reports, through the outer catch.
                if (!tryLegacy)
                {
                    _TelemetryLogger.LogError(e, "The decryption of the data has failed. {message}", e.StackTrace);
                }
                resultString = null;
            }

            // resultString can be null here only when the first Unprotect threw, since GetString
            // does not return null. When the SID was unavailable, the fallback entropy equals the
            // first one, so this retry repeats the same attempt.
            if (resultString == null && tryLegacy)
            {
#pragma warning disable S4426
                // Fallback if data was encrypted by a legacy method, where the second entropy was not given.
                var fallbackEntropy = Encoding.UTF8.GetBytes(WindowsIdentity.GetCurrent().Name);
                // An exception here goes to the outer catch, which logs it, sends it to telemetry
                // and returns null.
                var fallbackData = ProtectedData.Unprotect(encryptedData, fallbackEntropy, DataProtectionScope.CurrentUser);
                resultString = Encoding.UTF8.GetString(fallbackData);
#pragma warning restore S4426
            }
        }
        catch (Exception e)
        {
            _Logger.LogError(e, "The decryption of the data with legacy entropy has failed");
            _TelemetryLogger.LogError(e, "The decryption of the data has failed. {message}", e.StackTrace);
            resultString = null;
        }

        return resultString;
    }

    public OpenIdLoginData DecryptLoginData(byte[] encryptedLoginData)
    {
        if (encryptedLoginData == null || encryptedLoginData.Length == 0)
            return null;

        // tryLegacy keeps its default of true, so blobs protected with account-name entropy still
        // load.
        var data = Decrypt(encryptedLoginData);
        if (data == null)
        {
            _Logger.LogTrace("Decrypting login data failed");
            return null;
        }

        try
        {
            // Json.NET returns null for the JSON text null, and that null is passed through as the
            // result.
            return JsonConvert.DeserializeObject<OpenIdLoginData>(data);
        }
        catch (Exception e)
        {
            _Logger.LogError(e, "Decrypted data cannot be deserialized");
            _TelemetryLogger.LogError(e, "Decrypted data cannot be deserialized");
            return null;
        }
    }

    public CookieCollection DecryptCookies(byte[] encryptedCookies)
    {
        if (encryptedCookies == null || encryptedCookies.Length == 0)
            return null;

        var data = Decrypt(encryptedCookies);
        if (data == null)
        {
            _Logger.LogTrace("Decrypting cookies data failed");
            // Unlike DecryptLoginData, a decryption failure here is also sent to telemetry.
            _TelemetryLogger.LogError(TelemetryEventIds.DataEncryptionId, "Decryption of cookies failed");
            return null;
        }

        try
        {
            return JsonConvert.DeserializeObject<CookieCollection>(data);
        }
        catch (Exception e)
        {
            _Logger.LogError(e, "Decrypted data cannot be deserialized");
            _TelemetryLogger.LogError(e, "Decrypted data cannot be deserialized");
            return null;
        }
    }

    public IAzureAdConfig DecryptAzureAdConfig(byte[] encryptedConfig)
    {
        if (encryptedConfig == null || encryptedConfig.Length == 0)
            return null;

        var data = Decrypt(encryptedConfig);
        if (data == null)
        {
            _TelemetryLogger.LogError(TelemetryEventIds.DataEncryptionId, "Decryption of config failed");
            _Logger.LogTrace("Decrypting config data failed");

            return null;
        }

        try
        {
            // The concrete AzureAdConfig is named because Json.NET cannot instantiate the
            // IAzureAdConfig interface; the object is then returned as the interface.
            return JsonConvert.DeserializeObject<AzureAdConfig>(data);
        }
        catch (Exception e)
        {
            _Logger.LogError(e, "Decrypted data cannot be deserialized");
            _TelemetryLogger.LogError(e, "Decrypted data cannot be deserialized");
            return null;
        }
    }
}
