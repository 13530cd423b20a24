using System;
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.Data
{
    /// <summary>
    /// A license of a software together with the software it belongs to.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SoftwareLicenseDataSet : Data, IEquatable<SoftwareLicenseDataSet>
    {
        public SoftwareLicenseDataSet(SoftwareDataSoftware software, SoftwareDataLicense license)
        {
            Software = software;
            License = license;
        }

        public bool Equals(SoftwareLicenseDataSet other) => Equals((object)other);

        public SoftwareDataSoftware Software { get; }

        public SoftwareDataLicense License { get; }
    }

    /// <summary>
    /// A solution together with the software it belongs to.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SolutionDataSet : Data, IEquatable<SolutionDataSet>
    {
        public SolutionDataSet(SoftwareDataSolution solution, SoftwareDataSoftware software)
        {
            Solution = solution;
            Software = software;
        }

        public bool Equals(SolutionDataSet other) => Equals((object)other);

        public SoftwareDataSolution Solution { get; }

        public SoftwareDataSoftware Software { get; }
    }

    /// <summary>
    /// A license variant of a solution with its license type key and the software.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SolutionLicenseVariantDataSet : Data, IEquatable<SolutionLicenseVariantDataSet>
    {
        public SolutionLicenseVariantDataSet(SoftwareDataSoftware software, string licenseType, SoftwareDataSolutionLicenseVariant licenseVariant)
        {
            Software = software;
            LicenseType = licenseType;
            LicenseVariant = licenseVariant;
        }

        public bool Equals(SolutionLicenseVariantDataSet other) => Equals((object)other);

        public SoftwareDataSoftware Software { get; }

        public string LicenseType { get; }

        public SoftwareDataSolutionLicenseVariant LicenseVariant { get; }
    }

    /// <summary>
    /// A stored configuration together with the template of its solution (null when no solution matches).
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class SolutionConfigurationDataSet : Data, IEquatable<SolutionConfigurationDataSet>
    {
        public SolutionConfigurationDataSet(ConfigurationDataConfiguration configuration, SoftwareDataSolutionConfigurationTemplate configurationTemplate)
        {
            Configuration = configuration;
            ConfigurationTemplate = configurationTemplate;
        }

        public bool Equals(SolutionConfigurationDataSet other) => Equals((object)other);

        public ConfigurationDataConfiguration Configuration { get; }

        public SoftwareDataSolutionConfigurationTemplate ConfigurationTemplate { get; }
    }
}
