/*
 * Hold dependency metadata: the required packages, conflicts, version thresholds, release state,
 * release notes links and the versions this one is a security update for. Each class has an empty
 * constructor and a copy constructor. The copy constructor rebuilds nested lists and objects
 * through their own copy constructors. The typed Equals methods all hand off to the object
 * overload inherited from Data.
 */
using System.Linq;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class DependenciesDataDependencies : Data, System.IEquatable<DependenciesDataDependencies>
    {
        /// <summary>
        /// Backing store for ReleaseState. It keeps the value exactly as set, and lowercasing
        /// happens only when the property is read.
        /// </summary>
        private string _ReleaseState = "Beta";

        /// <summary>
        /// Starts as an empty list rather than null. The copy constructor keeps it that way: a
        /// source with a null list still yields an empty one.
        /// </summary>
        public ListData<string> IsSecurityUpdateFor { get; set; } = new();

        public DependenciesDataDependencies()
        {
        }

        /// <summary>
        /// A null source leaves the object as the parameterless constructor built it, with
        /// ReleaseState reading beta and an empty IsSecurityUpdateFor.
        /// </summary>
        public DependenciesDataDependencies(DependenciesDataDependencies src) : this()
        {
            if (src == null)
            {
                return;
            }

            // Each dependency item is rebuilt through its copy constructor and collected into a
            // new ListData. A null source list stays null.
            DependentFrom = src.DependentFrom != null ? new(src.DependentFrom.Select(item => new DependenciesDataDependency(item))) : null;
            Conflicts = src.Conflicts != null ? new(src.Conflicts.Select(item => new DependenciesDataConflict(item))) : null;
            MinimumPreconditionVersion = src.MinimumPreconditionVersion;
            MinimalRequiredSuiteVersion = src.MinimalRequiredSuiteVersion;
            DisplayVersion = src.DisplayVersion;
            // The getter already lowercases, so the copy holds the lowercase form, and reading it
            // gives the same result as reading the source.
            ReleaseState = src.ReleaseState;
            // ReleaseNotes goes through its copy constructor, which builds a new Url dictionary.
            ReleaseNotes = src.ReleaseNotes != null ? new(src.ReleaseNotes) : null;
            UninstallerDisplayName = src.UninstallerDisplayName;
            // Unlike the other lists, a null source list becomes an empty one here.
            IsSecurityUpdateFor = src.IsSecurityUpdateFor != null ? new(src.IsSecurityUpdateFor) : new();
        }

        public bool Equals(DependenciesDataDependencies other) => Equals((object)other);

        public ListData<DependenciesDataDependency> DependentFrom { get; set; }

        public ListData<DependenciesDataConflict> Conflicts { get; set; }

        public string MinimumPreconditionVersion { get; set; }

        public string MinimalRequiredSuiteVersion { get; set; }

        public string DisplayVersion { get; set; }

        /// <summary>
        /// Reads always come back lowercased with the invariant culture, so a stored Beta or BETA
        /// both read as beta. Compare this property against lowercase literals.
        /// </summary>
        public string ReleaseState
        {
            get => _ReleaseState.ToLowerInvariant();
            set => _ReleaseState = value;
        }

        public DependenciesDataReleaseNotes ReleaseNotes { get; set; }

        public string UninstallerDisplayName { get; set; }
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class DependenciesDataDependency : Data, System.IEquatable<DependenciesDataDependency>
    {
        /// <summary>
        /// Defaults to true, and the copy constructor carries the source value over.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        public DependenciesDataDependency()
        {
        }

        public DependenciesDataDependency(DependenciesDataDependency src) : this()
        {
            if (src == null)
            {
                return;
            }

            Name = src.Name;
            // The string lists are copied into new ListData instances; a null list stays null.
            VersionRange = src.VersionRange != null ? new(src.VersionRange) : null;
            PreferredVersion = src.PreferredVersion;
            Licenses = src.Licenses != null ? new(src.Licenses) : null;
            IsEnabled = src.IsEnabled;
        }

        public bool Equals(DependenciesDataDependency other) => Equals((object)other);

        public string Name { get; set; }

        public ListData<string> VersionRange { get; set; }

        public string PreferredVersion { get; set; }

        public ListData<string> Licenses { get; set; }
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class DependenciesDataReleaseNotes : Data, System.IEquatable<DependenciesDataReleaseNotes>
    {
        public DependenciesDataReleaseNotes()
        {
        }

        public DependenciesDataReleaseNotes(DependenciesDataReleaseNotes src) : this()
        {
            if (src == null)
            {
                return;
            }

            // Copies the entries of the source dictionary into a new DictionaryData; a null Url
            // stays null.
            Url = src.Url != null ? new(src.Url) : null;
        }

        public bool Equals(DependenciesDataReleaseNotes other) => Equals((object)other);

        public DictionaryData<string> Url { get; set; }
    }
}
