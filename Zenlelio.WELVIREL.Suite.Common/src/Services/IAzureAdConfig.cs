namespace Zenlelio.WELVIREL.Suite.Common.Services
{
	/// <summary>
	/// Every URL getter takes a country except GetLicenseUpdateUrl, which selects by
	/// LicenseTechnology. Returned store URLs may still hold {storeProductID}, the token in
	/// Placeholders.AZURE_AD_CONFIG_STORE_PRODUCT_ID_URL_PLACEHOLDER. Purchase URLs may also hold
	/// {selectedOptionCode}. Callers replace these tokens. The purchase URL is documented to ignore
	/// the desktop country even though one is passed. All data properties are init-only, so a
	/// config is filled in its initializer and then stays fixed. Changing it means building a new
	/// instance. IsValid alone has no init accessor, so it is computed from the other values.
	/// IDataEncryptionServiceContract encrypts and decrypts whole instances of this contract.
	/// </summary>
	public interface IAzureAdConfig
	{
		/// <summary>
		/// The URL to suite software or application landing page (including country).
		/// </summary>
		/// <param name="country">Selected country.</param>
		/// <returns>Landing page as string.</returns>
		string GetSoftwareStoreUrl(string country);

		/// <summary>
		/// The URL subpath to search products (including country).
		/// Implementations may use <c>{storeProductID}</c> placeholder to be filled in by the caller.
		/// </summary>
		/// <param name="country">Selected country.</param>
		/// <returns>Search page as string.</returns>
		string GetStoreLicensesBaseUrl(string country);

        /// <summary>
        /// The URL subpath to search free products (including country).
        /// Implementations may use <c>{storeProductID}</c> placeholder to be filled in by the caller.
        /// </summary>
        /// <param name="country">Selected country.</param>
        /// <returns>Search page as string.</returns>
        string GetStoreFreeLicensesBaseUrl(string country);

        /// <summary>
        /// The URL to the Software Store API for retrieving shopping metadata and pricing.
        /// </summary>
        /// <param name="country">Selected country.</param>
        /// <returns>API URL as string.</returns>
        string GetSoftwareStoreApiUrl(string country);

        /// <summary>
        /// The base URL for web-based license purchases.
        /// This should return the authoritative receiving URL regardless of desktop country.
        /// Implementations may use <c>{storeProductID}</c> and <c>{selectedOptionCode}</c> placeholders.
        /// </summary>
        /// <param name="country">Selected country.</param>
        /// <returns>Purchase base URL as string.</returns>
        string GetStorePurchaseLicensesBaseUrl(string country);

		/// <summary>
		/// Gets the license update URL based on the license technology.
		/// </summary>
		/// <param name="licenseTechnology">The license technology type.</param>
		/// <returns>Update URL as string.</returns>
		string GetLicenseUpdateUrl(LicenseTechnology licenseTechnology);

		/// <summary>
		/// The URL to the DALNETRO Forum page.
		/// </summary>
		string ForumUrl { get; init; }

		/// <summary>
		/// The URL to the forum login page.
		/// </summary>
		string ForumLoginUrl { get; init; }

		/// <summary>
		/// The URL to the QG page.
		/// </summary>
		string TechGuideUrl { get; init; }

		/// <summary>
		/// The URL to the Training page.
		/// </summary>
		string TrainingUrl { get; init; }

		/// <summary>
		/// The URL to the training dashboard page.
		/// </summary>
		string TrainingDashboardUrl { get; init; }

		/// <summary>
		/// The URL to the remote support page.
		/// </summary>
		string RemoteSupportUrl { get; init; }

		/// <summary>
		/// The URL to the customer support page.
		/// </summary>
		string CustomerSupportUrl { get; init; }

		/// <summary>
		/// The update sources, depending on the type of installation the suite is running in.
		/// </summary>
		IReadOnlyList<UpdateSource> UpdateSources { get; init; }

		/// <summary>
		/// The URL to the organization's license management backend.
		/// </summary>
		string LicenseManagementUrl { get; init; }

		/// <summary>
		/// The login information for the organization.
		/// </summary>
		LoginInformation LoginInformation { get; init; }

		/// <summary>
		/// Flag indicating whether the privacy policy is enabled for this organization.
		/// </summary>
		bool EnablePrivacyPolicy { get; init; }

		/// <summary>
		/// The creation date of the config.
		/// </summary>
		DateTime CreationDate { get; init; }

		/// <summary>
		/// Whether the config is valid.
		/// </summary>
		bool IsValid { get; }
	}
}
