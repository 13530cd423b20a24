using Zenlelio.WELVIREL.Suite.Base;

using System;
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.Data {

    /// <summary>
    /// Represents the content of a JSON file containing configuration data, according to
    /// the configuration schema.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class ConfigurationData : FileData, IEquatable<ConfigurationData> {

        // ---------------------------------------------------------------
        // Constructors
        // ---------------------------------------------------------------

        public ConfigurationData() {
            // New instances carry this file version and schema, so a serialized default names the
            // configuration schema.
            FileVersion = "0.1.0";
            Schema = "http://schemas.example/docs/API/JsonSchema/Client/schemas/configuration_schema.json";
        }

        /// <summary>
        /// Returns true if the contents of this instance are identical to those of the provided instance.
        /// </summary>
        public bool Equals(ConfigurationData other) =>
            Equals((object) other);

        /// <summary>
        /// Null when the file has no configuration section.
        /// </summary>
        public ConfigurationDataConfiguration? Configuration { get; set; }
    }

    /// <summary>
    /// Represents the content of a JSON file containing configuration data, according to
    /// the configuration schema.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class ConfigurationDataConfiguration : Data, IEquatable<ConfigurationDataConfiguration> {

        /// <summary>
        /// Returns true if the contents of this instance are identical to those of the provided instance.
        /// </summary>
        public bool Equals(ConfigurationDataConfiguration other) =>
            Equals((object) other);

        /// <summary>
        /// Major version and software name are kept as strings and are never parsed here.
        /// </summary>
        public string? MajorVersion { get; set; }

        public string? SoftwareName { get; set; }

        /// <summary>
        /// Unique identifier of the product in the format "[Name|SKU] (short)". Name and version separated by single blank.
        /// </summary>
        public string? ConfigurationID { get; set; }

        /// <summary>
        /// Displayed product name.
        /// </summary>
        public string? DisplayName { get; set; }

        /// <summary>
        /// Product ID. Name and version separated by dash.
        /// </summary>
        public string? ProductID { get; set; }

        /// <summary>
        /// List of required licenses.
        /// </summary>
        public ListData<string> Licenses { get; set; }

        /// <summary>
        /// List of add-on variations on the software without interchangeability and with conflicts building possible licensing-wise.
        /// </summary>
        public ListData<string> LegacyInspectAddOns { get; set; } = new();
    }
}
