using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Zenlelio.WELVIREL.Suite.Data {

    /// <summary>
    /// Marks the data records that the data comparer walks and the models hold.
    /// </summary>
    internal interface IData {
    }

    /// <summary>
    /// Equality is by content: a data comparer lists differences, and no differences means equal.
    /// </summary>
    internal abstract class Data : IData, IEquatable<IData> {

        public bool Equals(IData? other) {
            if (other == null) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }
            // Instances of different runtime types are never equal, even with matching content.
            if (GetType() != other.GetType()) {
                return false;
            }
            var comparer = DataComparerFactory.Default.CreateDataComparer(this);
            return !comparer.Compare(this, other).Any();
        }

        public override bool Equals(object? obj) {
            return Equals(obj as IData);
        }

        /// <summary>
        /// A constant hash keeps equal-by-content objects in the same hash bucket, but every hash
        /// lookup then compares all entries.
        /// </summary>
        public override int GetHashCode() {
            return 0;
        }
    }

    /// <summary>
    /// Represents the content of a JSON file containing version dependency data (kind of data type and format with own existence).
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class DependenciesDataSet : FileData, IEquatable<DependenciesDataSet> {

        // ---------------------------------------------------------------
        // Constructors
        // ---------------------------------------------------------------

        public DependenciesDataSet(DependenciesDataDependency dependency, SoftwareDataSoftware software) {
            Dependency = dependency;
            Software = software;
        }

        /// <summary>
        /// Returns true if the contents of this instance are identical to those of the provided instance.
        /// </summary>
        public bool Equals(DependenciesDataSet? other) =>
            Equals((object?) other);

        public DependenciesDataDependency Dependency { get; }

        public SoftwareDataSoftware Software { get; }
    }

    /// <summary>
    /// Represents the content of a JSON file containing installation dependency data, according to
    /// the dependencies schema.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class DependenciesData : FileData, IEquatable<DependenciesData> {

        // ---------------------------------------------------------------
        // Constructors
        // ---------------------------------------------------------------

        public DependenciesData() {
            FileVersion = "0.1.0";
            Schema = "http://schemas.example/docs/API/JsonSchema/Client/schemas/dependencies_schema.json";
        }

        /// <summary>
        /// Copies the dependency tree into new instances instead of sharing it; a null source
        /// leaves the defaults from the parameterless constructor.
        /// </summary>
        public DependenciesData(DependenciesData? src) : this() {
            if (src == null) {
                return;
            }
            Dependencies = src.Dependencies != null ? new DependenciesDataDependencies(src.Dependencies) : null;
            MinimalValidatingSuiteVersion = src.MinimalValidatingSuiteVersion;
        }

        /// <summary>
        /// The copy constructor overwrites this default with the source value, even if that value
        /// is null.
        /// </summary>
        public string MinimalValidatingSuiteVersion { get; set; } = "7.0.2770.0";

        /// <summary>
        /// Returns true if the contents of this instance are identical to those of the provided instance.
        /// </summary>
        public bool Equals(DependenciesData? other) =>
            Equals((object?) other);

        public DependenciesDataDependencies? Dependencies { get; set; }

        public string? Timestamp { get; set; }

        public string? Signature { get; set; }
    }

    [ExcludeFromCodeCoverage]
    internal sealed class DependenciesDataConflict : Data, IEquatable<DependenciesDataConflict> {

        // ---------------------------------------------------------------
        // Constructors
        // ---------------------------------------------------------------

        public DependenciesDataConflict() {
        }

        /// <summary>
        /// The version range list is copied, so changing the copy leaves the source untouched.
        /// </summary>
        public DependenciesDataConflict(DependenciesDataConflict? src) : this() {
            if (src == null) {
                return;
            }
            Name = src.Name;
            VersionRange = src.VersionRange != null ? new ListData<string>(src.VersionRange) : null;
        }

        /// <summary>
        /// Returns true if the contents of this instance are identical to those of the provided instance.
        /// </summary>
        public bool Equals(DependenciesDataConflict? other) =>
            Equals((object?) other);

        /// <summary>
        /// Unique identifier of the others software in the format "[Name|SKU] (short)".
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// Version range in the format "&quot;from ...&quot; to &quot;up to ...&quot;".
        /// </summary>
        public ListData<string>? VersionRange { get; set; }
    }
}
