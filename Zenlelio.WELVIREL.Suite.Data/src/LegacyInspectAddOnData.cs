/*
 * Map an older add-on description file, keeping JSON names that differ from the property names,
 * with its licensing block nested as another FileData. No constructor sets a schema or file
 * version, so both stay null unless the file supplies them.
 */
namespace Zenlelio.WELVIREL.Suite.Data
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class LegacyInspectAddOnData : FileData, System.IEquatable<LegacyInspectAddOnData>
    {
        public bool Equals(LegacyInspectAddOnData other) => Equals((object)other);

        /// <summary>
        /// Read from and written to the uuid field.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("uuid")]
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        public string Author { get; set; }
        /// <summary>
        /// Bound to the hyphenated software-version field name.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("software-version")]
        public string SoftwareVersion { get; set; }
        public LegacyInspectAddOnDataLicensing Licensing { get; set; }
    }
}
