/*
 * Declares asynchronous calls to the API server that fetch Azure AD configuration, the server
 * version, the list and maximum of supported server API versions, and suite configuration, and
 * that read or write a user's telemetry consent.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface IApiServerServiceContract
    {
        Task<IAzureAdConfig> GetAzureAdConfigurationAsync(bool force = false);
        Task<string> GetVersionAsync();
        Task<IEnumerable<Version>> GetServerApiVersionsAsync();
        Task<Version> GetMaxServerApiVersionAsync();
        Task<SuiteConfig> GetSuiteConfigAsync();
        Task<TelemetryConsent> GetTelemetryConsentAsync(UserData authenticatedUser);
        Task<bool> SetTelemetryConsentAsync(TelemetryConsent telemetryConsent, UserData authenticatedUser);
    }
}
