/*
 * Supplies the constructors and lookup methods of the configuration record. Each country-aware
 * getter passes its per-country list and its single fallback URL to one shared resolver, and
 * license-update URLs are picked by technology name. The public constructor stamps DateTime.Now,
 * which starts the one-minute IsValid window, while the internal one takes the time as given.
 * CountryUrl is the element type of the per-country lists.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public partial record AzureAdConfig : IAzureAdConfig
    {
        private const int _VALID_MINUTES = 1;
        /// <summary>
        /// A past time passed here makes IsValid false from the start.
        /// </summary>
        internal AzureAdConfig(DateTime time)
        {
            CreationDate = time;
        }

        public AzureAdConfig()
        {
            CreationDate = DateTime.Now;
        }

        public string? GetSoftwareStoreUrl(string? country) => GetCountrySpecificUrl(SoftwareStore, country, SoftwareStoreUrl);

        public string? GetStoreLicensesBaseUrl(string? country) => GetCountrySpecificUrl(StoreLicensesBase, country, StoreLicensesBaseUrl);
        public string? GetStoreFreeLicensesBaseUrl(string? country) => GetCountrySpecificUrl(StoreFreeLicensesBase, country, StoreFreeLicensesBaseUrl);
        public string? GetSoftwareStoreApiUrl(string? country) => GetCountrySpecificUrl(SoftwareStoreApi, country, SoftwareStoreApiUrl);
        public string? GetStorePurchaseLicensesBaseUrl(string? country) => GetCountrySpecificUrl(StorePurchaseLicensesBase, country, StorePurchaseLicensesBaseUrl);

        public string? GetLicenseUpdateUrl(LicenseTechnology licenseTechnology)
        {
            // Returns null when the list is null, when no entry matches, or when the matching
            // entry has no Url.
            return LicenseUpdateUrl?.FirstOrDefault(u => u.LicenseTechnology.Equals(licenseTechnology.ToString(), StringComparison.InvariantCultureIgnoreCase))?.Url;
        }

        private static string? GetCountrySpecificUrl(IEnumerable<CountryUrl>? urls, string? country, string? fallback)
        {
            // A null or blank country skips the list entirely.
            if (string.IsNullOrWhiteSpace(country))
            {
                return fallback;
            }

            // Country "de" matches an entry "DE"; if that entry's Url is null or blank, the
            // fallback is returned below.
            var countryUrl = urls?.FirstOrDefault(u => u.Country.Equals(country, StringComparison.InvariantCultureIgnoreCase))?.Url;
            if (!string.IsNullOrWhiteSpace(countryUrl))
            {
                return countryUrl;
            }
            return fallback;
        }
    }

    [ExcludeFromCodeCoverage]
    public record CountryUrl
    {
        [JsonPropertyName("country")]
        public string? Country { get; init; }

        [JsonPropertyName("url")]
        public string? Url { get; init; }
    }
}
