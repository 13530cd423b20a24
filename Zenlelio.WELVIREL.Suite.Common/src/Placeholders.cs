/*
 * Holds the internal store product ID token that appears in STORE_LICENSES_BASE_URL.
 */
namespace Zenlelio.WELVIREL.Suite.Common
{
	internal static class Placeholders
	{
		public const string AZURE_AD_CONFIG_STORE_PRODUCT_ID_URL_PLACEHOLDER = "{storeProductID}";
	}
}
