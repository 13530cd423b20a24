namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Provides configuration values of the Suite.
/// </summary>
public interface ISuiteConfigurationServiceContract
{
    /// <summary>
    /// Gets the CodeMeter Gateway URL.
    /// </summary>
    /// <remarks>The URL points to the gateway server for CodeMeter, which is used for reporting of console events.
    /// If the URL is not configured, this property returns an empty string.</remarks>
    String CodeMeterGatewayUrl { get; }

    /// <summary>
    /// Gets the base URL for handling codemeter request for license ticket creation.
    /// </summary>
    String CodeMeterTicketBaseUrl { get; }

    /// <summary>
    /// Gets the request file path for the license ticket creation.
    /// </summary>
    String CodeMeterTicketFile { get; }
}
