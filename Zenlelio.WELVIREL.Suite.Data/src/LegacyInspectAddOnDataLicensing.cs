/*
 * Licensing block of the older add-on file: licenses come as three levels of nested string lists
 * and product codes as two, matching nested arrays in the JSON.
 */
namespace Zenlelio.WELVIREL.Suite.Data
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class LegacyInspectAddOnDataLicensing : FileData, System.IEquatable<LegacyInspectAddOnDataLicensing>
    {
        public bool Equals(LegacyInspectAddOnDataLicensing other) => Equals((object)other);

        public ListData<ListData<ListData<string>>> Licenses { get; set; }

        /// <summary>
        /// Bound to the hyphenated product-codes field name.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("product-codes")]
        public ListData<ListData<string>> ProductCodes { get; set; }
    }
}
