/*
 * Icon of an app as content and type strings; equality goes through the object overload inherited
 * from Data.
 */
namespace Zenlelio.WELVIREL.Suite.Data
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class SoftwareAppDataIcon : Data, System.IEquatable<SoftwareAppDataIcon>
    {
        public bool Equals(SoftwareAppDataIcon other) => Equals((object)other);

        public string Content { get; set; }

        public string Type { get; set; }
    }
}
