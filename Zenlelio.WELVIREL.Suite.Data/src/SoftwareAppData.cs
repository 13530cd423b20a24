/*
 * One app description. The software name starts with a fixed default, and version and author start
 * empty. The description, message, document and required license collections also start empty.
 * Display name, id, minimal major version, icon and product list start null.
 */
namespace Zenlelio.WELVIREL.Suite.Data
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class SoftwareAppData : Data, System.IEquatable<SoftwareAppData>
    {
        public bool Equals(SoftwareAppData other) => Equals((object)other);

        public string SoftwareName { get; set; } = "ZENLELIO-INSPECT";

        public string Version { get; set; } = string.Empty;

        public string Author { get; set; } = string.Empty;

        public DictionaryData<string> Description { get; set; } = [];

        public string MinimalSoftwareMajorVersion { get; set; }

        public string Id { get; set; }

        public DictionaryData<string> DisplayName { get; set; }

        public ListData<SoftwareAppDataDocument> Documents { get; set; } = [];

        public ListData<SoftwareAppDataRequiredAppLicense> RequiredAppLicenses { get; set; } = [];

        public SoftwareAppDataIcon Icon { get; set; }

        /// <summary>
        /// Starts null, unlike most collections here, so check it before enumerating.
        /// </summary>
        public ListData<string> ActiveForProductsAndConfigurations { get; set; }

        public DictionaryData<string> Message { get; set; } = [];
    }
}
