/*
 * Response file listing apps. Apps starts empty, and with no constructor, schema and file version
 * stay null unless set.
 */
namespace Zenlelio.WELVIREL.Suite.Data
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class SoftwareAdaptorAppsData : FileData, System.IEquatable<SoftwareAdaptorAppsData>
    {
        public bool Equals(SoftwareAdaptorAppsData other) => Equals((object)other);

        public ListData<SoftwareAppData> Apps { get; set; } = new();
    }
}
