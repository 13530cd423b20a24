/*
 * Data classes for the software file, nested as the file is. A root with file version, schema and
 * signature fields holds one software entry. That entry holds lists of licenses, roles, sections,
 * categories and solutions, and each solution carries display names, news, license variants and a
 * configuration template. Every class only carries properties and forwards its typed Equals to the
 * Equals(object) overload. Cross references between the lists, such as a license naming its
 * category, are plain strings and are not checked here.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.Data
{
    /// <summary>
    /// Represents the content of a software JSON file, according to the software schema.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SoftwareData : FileData, IEquatable<SoftwareData>
    {
        /// <summary>
        /// A new instance starts with this file version and schema on the inherited FileData
        /// properties.
        /// </summary>
        public SoftwareData()
        {
            FileVersion = "0.1.0";
            Schema = "http://schemas.example/docs/API/JsonSchema/Client/schemas/software_schema.json";
        }

        /// <summary>
        /// Delegates to Equals(object), as every class in this file does, so typed and untyped
        /// equality agree.
        /// </summary>
        public bool Equals(SoftwareData other) => Equals((object)other);

        public SoftwareDataSoftware Software { get; set; }

        /// <summary>
        /// CreationDate and Timestamp are kept as raw strings; nothing here parses or validates
        /// them.
        /// </summary>
        public string CreationDate { get; set; }

        public string Timestamp { get; set; }

        /// <summary>
        /// Stored as text only; this class performs no signature check.
        /// </summary>
        public string Signature { get; set; }
    }

    /// <summary>
    /// The software entry: name, versions, registry names, licenses and solutions.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SoftwareDataSoftware : Data, IEquatable<SoftwareDataSoftware>
    {
        public bool Equals(SoftwareDataSoftware other) => Equals((object)other);

        public string Name { get; set; }

        public DictionaryData<string> DisplayName { get; set; }

        public string Type { get; set; }

        public string MajorVersion { get; set; }

        public string DisplayMajorVersion { get; set; }

        public string SortingMajorVersion { get; set; }

        public string InstallerDisplayName { get; set; }

        public string VersionInformationInRegistry { get; set; }

        public string AddOnInstallationFolder { get; set; }

        public bool ParallelInstallationAllowed { get; set; }

        public bool SupportsConnectedQuality { get; set; }

        public string LegacySoftwareAdapter { get; set; }

        public string LicenseTechnology { get; set; }

        public ListData<string> LicenseVersions { get; set; }

        /// <summary>
        /// This int defaults to 0 when not set. The other int and bool properties of these classes
        /// likewise default to 0 and false.
        /// </summary>
        public int LicenseVersionBit { get; set; }

        public ListData<SoftwareDataLicense> Licenses { get; set; }

        public ListData<SoftwareDataLicenseRole> LicenseRoles { get; set; }

        public ListData<SoftwareDataLicenseSections> LicenseSections { get; set; }

        public ListData<SoftwareDataLicenseCategory> LicenseCategories { get; set; }

        public ListData<SoftwareDataSolution> Solutions { get; set; }
    }

    /// <summary>
    /// A license of the software; ProductCode names it for Marx, ThalesLicenseName for Thales.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SoftwareDataLicense : Data, IEquatable<SoftwareDataLicense>
    {
        public bool Equals(SoftwareDataLicense other) => Equals((object)other);

        public string Name { get; set; }

        public DictionaryData<string> DisplayName { get; set; }

        /// <summary>
        /// An int, so a new license has product code 0 until one is assigned.
        /// </summary>
        public int ProductCode { get; set; }

        public string ThalesLicenseName { get; set; }

        /// <summary>
        /// LicenseCategory and LicenseSection hold strings rather than references to the
        /// LicenseCategories and LicenseSections entries of the software.
        /// </summary>
        public string LicenseCategory { get; set; }

        public string LicenseSection { get; set; }
    }

    /// <summary>
    /// A role that is available when all its licenses are.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SoftwareDataLicenseRole : Data, IEquatable<SoftwareDataLicenseRole>
    {
        public bool Equals(SoftwareDataLicenseRole other) => Equals((object)other);

        public string Name { get; set; }

        /// <summary>
        /// Strings only; the role does not resolve them against the software's Licenses list.
        /// </summary>
        public ListData<string> Licenses { get; set; }
    }

    /// <summary>
    /// A license category with its display names.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SoftwareDataLicenseCategory : Data, IEquatable<SoftwareDataLicenseCategory>
    {
        public bool Equals(SoftwareDataLicenseCategory other) => Equals((object)other);

        public string Name { get; set; }

        /// <summary>
        /// Same shape as SoftwareDataLicenseSections; the two classes differ only in type name.
        /// </summary>
        public DictionaryData<string> DisplayName { get; set; }
    }

    /// <summary>
    /// A license section with its display names.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SoftwareDataLicenseSections : Data, IEquatable<SoftwareDataLicenseSections>
    {
        public bool Equals(SoftwareDataLicenseSections other) => Equals((object)other);

        public string Name { get; set; }

        public DictionaryData<string> DisplayName { get; set; }
    }

    /// <summary>
    /// A solution (program) of the software.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SoftwareDataSolution : Data, IEquatable<SoftwareDataSolution>
    {
        public bool Equals(SoftwareDataSolution other) => Equals((object)other);

        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The other DisplayName properties are single DictionaryData&lt;string&gt; maps, but a
        /// solution has an object with separate one-line and two-line maps.
        /// </summary>
        public SoftwareDataSolutionDisplayName DisplayName { get; set; }

        public string Type { get; set; }

        public string Icon { get; set; }

        public string Executable { get; set; }

        public string CommandLineOptions { get; set; }

        public string ProjectCommandLineOptions { get; set; }

        public bool AddToShortCutMenu { get; set; }

        public bool ShowInAvailableApplications { get; set; }

        public bool HideProductIfExecutableIsNotFound { get; set; }

        /// <summary>
        /// A plain List&lt;string&gt; rather than ListData, here and in the configuration template.
        /// </summary>
        public List<string> ProjectExtensions { get; set; }

        public SoftwareDataSolutionNews News { get; set; }

        /// <summary>
        /// A dictionary of variant objects, each with its own display names, license list and store
        /// product id.
        /// </summary>
        public DictionaryData<SoftwareDataSolutionLicenseVariant> LicenseVariants { get; set; }

        /// <summary>
        /// The template has its own Executable, ProjectCommandLineOptions and ProjectExtensions,
        /// separate from the solution's fields of the same names.
        /// </summary>
        public SoftwareDataSolutionConfigurationTemplate ConfigurationTemplate { get; set; }
    }

    /// <summary>
    /// Display names of a solution per culture, in one and in two lines.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SoftwareDataSolutionDisplayName : Data, IEquatable<SoftwareDataSolutionDisplayName>
    {
        public bool Equals(SoftwareDataSolutionDisplayName other) => Equals((object)other);

        public DictionaryData<string> OneLine { get; set; }

        public DictionaryData<string> TwoLine { get; set; }
    }

    /// <summary>
    /// Where the news of a solution are read.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SoftwareDataSolutionNews : Data, IEquatable<SoftwareDataSolutionNews>
    {
        public bool Equals(SoftwareDataSolutionNews other) => Equals((object)other);

        /// <summary>
        /// A single string; this class does not check that it is a well-formed address.
        /// </summary>
        public string Url { get; set; }
    }

    /// <summary>
    /// A license variant of a solution, keyed by its license type.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SoftwareDataSolutionLicenseVariant : Data, IEquatable<SoftwareDataSolutionLicenseVariant>
    {
        public bool Equals(SoftwareDataSolutionLicenseVariant other) => Equals((object)other);

        public DictionaryData<string> DisplayName { get; set; }

        public ListData<string> Licenses { get; set; }

        /// <summary>
        /// Kept as a string, exactly as the file writes it.
        /// </summary>
        public string StoreProductID { get; set; }
    }

    /// <summary>
    /// How configurations of a solution are started and which licenses they offer.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SoftwareDataSolutionConfigurationTemplate : Data, IEquatable<SoftwareDataSolutionConfigurationTemplate>
    {
        public bool Equals(SoftwareDataSolutionConfigurationTemplate other) => Equals((object)other);

        public string Executable { get; set; }

        public string ProjectCommandLineOptions { get; set; }

        /// <summary>
        /// An object of switches, while the solution's CommandLineOptions one level up is a single
        /// string.
        /// </summary>
        public SoftwareDataSolutionConfigurationTemplateCommandLineOptions CommandLineOptions { get; set; }

        /// <summary>
        /// LicensesDelimiter and LegacyInspectAddOnsDelimiter are kept as strings. Splitting or
        /// joining with them is left to the code that uses this class.
        /// </summary>
        public string LicensesDelimiter { get; set; }

        public string LegacyInspectAddOnsDelimiter { get; set; }

        public string LicenseVisibility { get; set; }

        public List<string> ProjectExtensions { get; set; }

        /// <summary>
        /// Here licenses are objects with a mandatory flag, while presets list licenses as strings.
        /// </summary>
        public ListData<SoftwareDataSolutionConfigurationTemplateLicense> Licenses { get; set; }

        public ListData<SoftwareDataSolutionConfigurationTemplateLicensePreset> LicensePresets { get; set; }
    }

    /// <summary>
    /// Command line switches that pass licenses and add-ons to a configuration.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SoftwareDataSolutionConfigurationTemplateCommandLineOptions : Data, IEquatable<SoftwareDataSolutionConfigurationTemplateCommandLineOptions>
    {
        public bool Equals(SoftwareDataSolutionConfigurationTemplateCommandLineOptions other) => Equals((object)other);

        public string Licenses { get; set; }

        public string LegacyInspectAddOns { get; set; }
    }

    /// <summary>
    /// A license offered by a configuration template.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SoftwareDataSolutionConfigurationTemplateLicense : Data, IEquatable<SoftwareDataSolutionConfigurationTemplateLicense>
    {
        public bool Equals(SoftwareDataSolutionConfigurationTemplateLicense other) => Equals((object)other);

        public string Name { get; set; }

        /// <summary>
        /// False when not set, per the bool default.
        /// </summary>
        public bool IsMandatory { get; set; }
    }

    /// <summary>
    /// A named set of licenses of a configuration template.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SoftwareDataSolutionConfigurationTemplateLicensePreset : Data, IEquatable<SoftwareDataSolutionConfigurationTemplateLicensePreset>
    {
        public bool Equals(SoftwareDataSolutionConfigurationTemplateLicensePreset other) => Equals((object)other);

        public string Name { get; set; }

        public DictionaryData<string> DisplayName { get; set; }

        /// <summary>
        /// Strings only, not references to the Licenses entries of the template.
        /// </summary>
        public ListData<string> Licenses { get; set; }
    }
}
