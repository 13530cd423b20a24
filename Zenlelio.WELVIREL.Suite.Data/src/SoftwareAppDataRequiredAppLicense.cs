/*
 * One license an app requires, compared by name, localized display names and version range.
 */
namespace Zenlelio.WELVIREL.Suite.Data
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class SoftwareAppDataRequiredAppLicense : Data, System.IEquatable<SoftwareAppDataRequiredAppLicense>
    {
        public bool Equals(SoftwareAppDataRequiredAppLicense other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // DisplayName compares through DictionaryData's Equals, so the two dictionaries are
            // compared by content rather than by reference. VersionRange defaults to (,) on both
            // sides.
            return object.Equals(DisplayName, other.DisplayName)
                && object.Equals(Name, other.Name)
                && object.Equals(VersionRange, other.VersionRange);
        }

        public string Name { get; set; }

        public DictionaryData<string> DisplayName { get; set; } = [];

        public string VersionRange { get; set; } = "(,)";
    }
}
