/*
 * Supplies the public signing certificates and caches the list once it has been built. It first
 * asks an HTTP endpoint for newline-separated PEM entries whose line breaks are escaped as literal
 * \n. If that yields no usable certificate, it reads an embedded resource line by line instead.
 * Errors in these steps are logged and lead to a fallback or a null result. Unexpected HTTP
 * exceptions are rethrown by the inner helpers and caught in TryLoadCertificatesFromApiAsync.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using System.Security.Cryptography.X509Certificates;

namespace Zenlelio.WELVIREL.Suite.FileVerification;

[Export(typeof(IPublicSigningCertificateServiceContract))]
internal class PublicSigningCertificateService : IPublicSigningCertificateServiceContract
{
    /// <summary>
    /// Manifest resource name. Each line holds one PEM certificate with escaped \n sequences and
    /// may end in a comma.
    /// </summary>
    private const string _CERTIFICATES_FILE = "Zenlelio.WELVIREL.Suite.FileVerification.Resources.Certificates.PublicSigningCertificates.txt";
    private const string _API_SERVER_HOST = "https://certificates-server.example";
    private const string _PUBLIC_SIGNING_CERTIFICATES_PATH = "/api/v4.0/publicsigningcertificates";
    private const string _PUBLIC_SIGNING_CERTIFICATES_ENDPOINT = _API_SERVER_HOST + _PUBLIC_SIGNING_CERTIFICATES_PATH;
    private const int _TIMEOUT_MILLISECONDS = 10000; 
    private readonly IEmbeddedResourceFactoryServiceContract _EmbeddedResourceFactoryService;
    private readonly ISuiteHttpClient _HttpClient;
    private readonly Logger<PublicSigningCertificateService> _Logger;
    /// <summary>
    /// Stays null until a list is stored. From then on, every call returns the stored list, even an
    /// empty one.
    /// </summary>
    private IReadOnlyList<X509Certificate2>? _PublicSigningCertificates = null;

    [ImportingConstructor]
    public PublicSigningCertificateService([Import] IEmbeddedResourceFactoryServiceContract embeddedResourceFactoryService,
        [Import] IHttpServiceContract httpService, [Import] ILoggerFactory loggerFactory)
    {
        _EmbeddedResourceFactoryService = embeddedResourceFactoryService;
        // The client is created once per service instance and reused for every request, with the
        // 10-second timeout.
        _HttpClient = httpService.CreateClient(HttpClientType.NoDefaultPolicies, _TIMEOUT_MILLISECONDS);
        _Logger = new Logger<PublicSigningCertificateService>(loggerFactory);
        _Logger.LogTrace("Service is started");
    }

    public async Task<IReadOnlyList<X509Certificate2>?> CreatePublicSigningCertificateListAsync()
    {
        if (_PublicSigningCertificates is not null)
            return _PublicSigningCertificates;

        // On success the API path has already stored the list in the cache field.
        if (await TryLoadCertificatesFromApiAsync().ConfigureAwait(false))
            return _PublicSigningCertificates;

        var certificateResourceFile = _EmbeddedResourceFactoryService.CreateManifestResourceStream(typeof(PublicSigningCertificateService), _CERTIFICATES_FILE);

        if (certificateResourceFile is null)
        {
            _Logger.LogError("Could not load the certificates resource from the embedded resource stream: '{resourcePath}'", _CERTIFICATES_FILE);
            // Nothing is cached here, so the next call tries the API and the resource again.
            return null;
        }

        var schemaReader = new StreamReader(certificateResourceFile);
        var publicCertificates = new List<X509Certificate2>();

        // The `is { }` pattern ends the loop when ReadLineAsync returns null at the end of the
        // stream.
        while(await schemaReader.ReadLineAsync().ConfigureAwait(false) is { } pemCertificatesLine)
        {
            try
            {
                // Turns each literal backslash-n pair (matched case-insensitively) into a real
                // newline so the PEM spans lines again. It then trims whitespace and a trailing
                // comma; for example a line ending "-----END CERTIFICATE-----," loses the comma.
                var pemSpan = pemCertificatesLine
                    .Replace(@"\n", "\n", StringComparison.OrdinalIgnoreCase)
                    .Trim()
                    .TrimEnd(',') // Remove trailing comma
                    .AsSpan();
                var cert = X509Certificate2.CreateFromPem(pemSpan);
                publicCertificates.Add(cert);
            }
            catch(Exception ex)
            {
                // A malformed line is skipped and the remaining lines are still read.
                _Logger.LogWarning(ex, "Could not create certificate");
            }
        }

        if (publicCertificates.Count == 0)
            _Logger.LogWarning("No valid certificates found");

        // The list is cached even when empty, so later calls neither query the API nor reread the
        // resource.
        _PublicSigningCertificates = publicCertificates;
        return _PublicSigningCertificates;
    }

    private async Task<bool> TryLoadCertificatesFromApiAsync()
    {
        try
        {
            var certificatesFromApi = await GetPublicSigningCertificatesAsync().ConfigureAwait(false);

            // A null or empty result means the resource fallback is used.
            if (certificatesFromApi is { Count: > 0 })
            {
                var publicCertificates = new List<X509Certificate2>(certificatesFromApi.Count);

                foreach (var pemCert in certificatesFromApi)
                {
                    try
                    {
                        var cert = X509Certificate2.CreateFromPem(pemCert.AsSpan());
                        publicCertificates.Add(cert);
                    }
                    catch (Exception ex)
                    {
                        _Logger.LogWarning(ex, "Could not create certificate from API response");
                    }
                }

                // The API list is accepted only when at least one entry parsed.
                if (publicCertificates.Count > 0)
                {
                    _Logger.LogInformation("Loaded {count} public signing certificates from API server", publicCertificates.Count);
                    _PublicSigningCertificates = publicCertificates;
                    return true;
                }

                _Logger.LogWarning("No valid public signing certificates parsed from API response");
            }
            else
            {
                _Logger.LogWarning("API server returned no public signing certificates");
            }
        }
        catch (Exception ex)
        {
            // This also catches exceptions rethrown by GetPublicSigningCertificatesAsync, so the
            // caller falls back to the resource instead of failing.
            _Logger.LogError(ex, "Error while loading public signing certificates from API server");
        }

        return false;
    }

    private async Task<IReadOnlyList<string>?> GetPublicSigningCertificatesAsync()
    {
        _Logger.LogTrace("API Server request: Get public signing certificates");
        try
        {
            _Logger.LogTrace("Requesting public signing certificates from url '{url}'", _PUBLIC_SIGNING_CERTIFICATES_ENDPOINT);
            var certificateList = await GetContentFromUrlAsync(_PUBLIC_SIGNING_CERTIFICATES_ENDPOINT).ConfigureAwait(false);

            // Null and empty content are both treated as a failed request.
            if (string.IsNullOrEmpty(certificateList))
            {
                _Logger.LogError("Requesting public signing certificates from url '{url}' failed", _PUBLIC_SIGNING_CERTIFICATES_ENDPOINT);
                return null;
            }

            // The content is split on CRLF or LF before unescaping. That way each escaped PEM
            // stays one entry and does not break into fragments.
            return certificateList?.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Trim().Replace(@"\n", "\n", StringComparison.OrdinalIgnoreCase)).ToList();
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Run into unexpected error while requesting public signing certificates from url '{url}'", _PUBLIC_SIGNING_CERTIFICATES_ENDPOINT);
            // Rethrown after logging; TryLoadCertificatesFromApiAsync catches it.
            throw;
        }
    }

    private async Task<string?> GetContentFromUrlAsync(string url)
    {
        try
        {
            using var response = await _HttpClient.GetAsync(url).ConfigureAwait(false);
            // This code treats a null response as a cancellation by the internal timeout.
            if (response is null)
            {
                _Logger.LogError("Request to url '{url}' was cancelled due to internal timeout {timeout}", url, _TIMEOUT_MILLISECONDS);
                return null;
            }

            // A non-success status throws HttpRequestException, which the handler below logs with
            // its status code before returning null.
            response.EnsureSuccessStatusCode();

            var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            _Logger.LogTrace("Successfully read content from url '{url}'", url);

            return result;
        }
        catch (HttpRequestException ex)
        {
            _Logger.LogError(ex, "Request to url {url} failed with status code {httpStatusCode}", url, 
                ex.StatusCode);
            return null;
        }
        catch(NotSupportedException ex)
        {
            // A NotSupportedException is logged as a proxy setting problem and gives null, the
            // same result as a failed request.
            _Logger.LogError(ex, "Run into invalid proxy setting error while requesting content from url '{url}'", url);
            return null;
        }
        catch (Exception ex)
        {
            _Logger.LogCritical(ex, "Request to url {url} failed unexpectedly", url);
            // Any other exception is logged as critical and propagated to the caller.
            throw;
        }
    }
}
