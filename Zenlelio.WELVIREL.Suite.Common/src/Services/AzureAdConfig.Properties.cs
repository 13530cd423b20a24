/*
 * Declares the JSON-mapped half of a configuration record: single URL strings, per-country URL
 * lists, license-update URLs per technology, login data and a privacy flag. The JsonPropertyName
 * attributes fix the key names read from and written to JSON. Each per-country list pairs with a
 * single-string URL that the lookup methods in the other half of the record use as the fallback.
 * IsValid treats the record as fresh for one minute after CreationDate, which the constructors
 * set.
 */
using System.Text.Json.Serialization;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public partial record AzureAdConfig
    {
        /// <summary>
        /// Both constructors assign this, so the default is replaced; a record left at MinValue
        /// would make IsValid false.
        /// </summary>
        public DateTime CreationDate { get; init; } = DateTime.MinValue;

        [JsonPropertyName("SoftwareStoreURL")]
        public string? SoftwareStoreUrl { get; init; }

        [JsonPropertyName("ForumURL")]
        public string? ForumUrl { get; init; }

        [JsonPropertyName("ForumLoginURL")]
        public string? ForumLoginUrl { get; init; }

        [JsonPropertyName("TechGuideURL")]
        public string? TechGuideUrl { get; init; }

        [JsonPropertyName("TrainingURL")]
        public string? TrainingUrl { get; init; }

        [JsonPropertyName("TrainingDashboardURL")]
        public string? TrainingDashboardUrl { get; init; }

        [JsonPropertyName("StoreLicensesBaseURL")]
        public string? StoreLicensesBaseUrl { get; init; }

        [JsonPropertyName("StoreFreeLicensesBaseURL")]
        public string? StoreFreeLicensesBaseUrl { get; init; }

        [JsonPropertyName("RemoteSupportURL")]
        public string? RemoteSupportUrl { get; init; }

        [JsonPropertyName("CustomerSupportURL")]
        public string? CustomerSupportUrl { get; init; }

        [JsonPropertyName("SoftwareStoreApiURL")]
        public string? SoftwareStoreApiUrl { get; init; }

        /// <summary>
        /// Lower-case key, unlike the other keys here. The empty-list default is replaced by null
        /// if the JSON holds null, so readers use null-conditional access.
        /// </summary>
        [JsonPropertyName("updateSources")]
        public IReadOnlyList<UpdateSource>? UpdateSources { get; init; } = [];

        /// <summary>
        /// GetCountrySpecificUrl searches this list ignoring case and falls back to
        /// SoftwareStoreUrl when nothing matches.
        /// </summary>
        [JsonPropertyName("SoftwareStore")]
        public IReadOnlyList<CountryUrl>? SoftwareStore { get; init; } = [];

        [JsonPropertyName("StoreLicensesBase")]
        public IReadOnlyList<CountryUrl>? StoreLicensesBase { get; init; } = [];

        [JsonPropertyName("StoreFreeLicensesBase")]
        public IReadOnlyList<CountryUrl>? StoreFreeLicensesBase { get; init; } = [];

        [JsonPropertyName("SoftwareStoreApi")]
        public IReadOnlyList<CountryUrl>? SoftwareStoreApi { get; init; } = [];

        [JsonPropertyName("StorePurchaseLicensesBaseURL")]
        public string? StorePurchaseLicensesBaseUrl { get; init; }

        [JsonPropertyName("StorePurchaseLicensesBase")]
        public IReadOnlyList<CountryUrl>? StorePurchaseLicensesBase { get; init; } = [];

        [JsonPropertyName("LicenseManagementUrl")]
        public string? LicenseManagementUrl { get; init; }

        /// <summary>
        /// Entries are matched against the LicenseTechnology enum name, ignoring case, and the
        /// first match wins.
        /// </summary>
        [JsonPropertyName("LicenseUpdateURL")]
        public IReadOnlyList<LicenseUrl>? LicenseUpdateUrl { get; init; } = [];

        [JsonPropertyName("LoginInformation")]
        public LoginInformation? LoginInformation { get; init; }

        [JsonPropertyName("EnablePrivacyPolicy")]
        public bool EnablePrivacyPolicy { get; init; }

        /// <summary>
        /// Uses local time and an inclusive bound: created at 10:00:00, the record is valid through
        /// 10:01:00 (TotalMinutes is 1) and invalid at 10:01:01.
        /// </summary>
        public bool IsValid => (DateTime.Now - CreationDate).TotalMinutes <= _VALID_MINUTES;
    }
}
