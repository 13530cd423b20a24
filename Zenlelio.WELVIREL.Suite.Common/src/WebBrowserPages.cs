/*
 * Central string constants for the embedded web browser: online page URLs, production and stage
 * license portal URLs, local fallback HTML paths and custom scheme names. Fallback paths are
 * relative and are built at compile time from private directory and extension constants, so
 * changing one of those moves every page built from it.
 */
namespace Zenlelio.WELVIREL.Suite.Common
{
	public static class WebBrowserPages
	{
		public const string DALNETRO_FORUM_PAGE = "https://qualityforum.example/";
		/// <summary>
		/// Concatenation is done at compile time, so this is the forum page with "customerlogin/"
		/// appended. It relies on the forum page ending with a slash.
		/// </summary>
		public const string DALNETRO_FORUM_LOGIN_PAGE = DALNETRO_FORUM_PAGE + "customerlogin/";
		public const string DALNETRO_TRAINING_PAGE = "https://training.example";
		public const string DALNETRO_TRAINING_DASHBOARD_PAGE = "https://training.example/home/dashboard";
		public const string DALNETRO_TECHGUIDE_PAGE = "https://techguide.example";
		public const string SOFTWARE_STORE_PAGE = "https://shortlink.example/fmsh";
		/// <summary>
		/// The {storeProductID} token must be replaced by the caller before the URL is used.
		/// </summary>
		public const string STORE_LICENSES_BASE_URL = "https://software-store.example/zqs/software-landing-page/{storeProductID}?utm_source=zqs";
		public const string REMOTE_SUPPORT_URL = "https://get.teamviewer.com/zqs_remote_support";
		public const string SOFTWARE_STORE_API_URL = "https://api.ecom.example/ecom-dorverio-mock-api/rest/connectrest/1.0/software";
		
		/// <summary>
		/// Production URL for license activation.
		/// </summary>
		public const string ZENLELIO_PORTAL_LICENSE_ACTIVATION_URL = "https://links.example/offline-license";

		/// <summary>
		/// Stage URL for license activation.
		/// </summary>
		public const string ZENLELIO_PORTAL_STAGE_LICENSE_ACTIVATION_URL = "https://portal-stage.example/software-license/activation";

		/// <summary>
		/// Production URL for license update
		/// </summary>
		public const string ZENLELIO_PORTAL_LICENSE_UPDATE_URL = "https://links.example/updatelicense-portal";

		public const string ZENLELIO_PORTAL_STAGE_LICENSE_UPDATE_URL = "https://portal-stage.example/software-license/licence-update/overview";
		public const string ZENLELIO_WIBU_LICENSE_UPDATE_FORM_URL = "https://links.example/updatelicense-form";
		public const string ZENLELIO_PORTAL_DOWNLOAD_ZQS_URL = "https://links.example/download-zqs";
		public const string BLANK_PAGE = "about:blank";
		/// <summary>
		/// This resolves to Resources\FallbackPages\forum.html. Constants may use the private ones
		/// declared further down, because order does not matter for const fields.
		/// </summary>
		public const string FORUM_FALLBACK_PAGE = _FALLBACK_PAGES_DIRECTORY + "forum" + _FILE_EXTENSION;
		public const string LOGIN_FALLBACK_PAGE = _FALLBACK_PAGES_DIRECTORY + "login" + _FILE_EXTENSION;
		public const string SOFTWARE_STORE_FALLBACK_PAGE = _FALLBACK_PAGES_DIRECTORY + "software_store" + _FILE_EXTENSION;
		/// <summary>
		/// This is a file name prefix, not a path: the default page appends "en" and .html to it
		/// inside the TechGuide folder.
		/// </summary>
		public const string TECH_GUIDE_FALLBACK_PAGE_TEMPLATE = "techguide_offline_";
		public const string TECHGUIDE_FALLBACK_DIRECTORY = _FALLBACK_PAGES_DIRECTORY + "TechGuide\\";
		public const string TRAINING_FALLBACK_PAGE = _FALLBACK_PAGES_DIRECTORY + "training" + _FILE_EXTENSION;
		public const string DEFAULT_TECHGUIDE_FALLBACK_PAGE = _FALLBACK_PAGES_DIRECTORY + "TechGuide\\techguide_offline_en" + _FILE_EXTENSION;
		/// <summary>
		/// This resolves to Resources\offline-product-news_{lang}.html, and {lang} is left for the
		/// caller to replace.
		/// </summary>
		public const string OFFLINE_PRODUCT_PAGE_TEMPLATE = _RESOURCES_DIRECTORY + "offline-product-news_{lang}" + _FILE_EXTENSION;

		// custom scheme resource filter allow/middleware
		public const string CQ_CUSTOM_SCHEME_NAME = "gomsuite";
		/// <summary>
		/// These are custom scheme names without the colon; one is used for each of the two
		/// schemes.
		/// </summary>
		public const string ZQS_CUSTOM_SCHEME_NAME = "zqs";
		/// <summary>
		/// The directory strings end with a backslash, so the file names concatenated after them
		/// form valid relative paths.
		/// </summary>
		private const string _RESOURCES_DIRECTORY = "Resources\\";
		private const string _FALLBACK_PAGES_DIRECTORY = _RESOURCES_DIRECTORY + "FallbackPages\\";
		private const string _FILE_EXTENSION = ".html";
	}
}
