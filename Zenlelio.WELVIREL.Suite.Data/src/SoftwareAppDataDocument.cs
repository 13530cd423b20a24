/*
 * One document attached to an app, compared field by field.
 */
namespace Zenlelio.WELVIREL.Suite.Data
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class SoftwareAppDataDocument : Data, System.IEquatable<SoftwareAppDataDocument>
    {
        /// <summary>
        /// Equal when language, name, type and content all match under ordinal, case-sensitive
        /// string comparison, with two nulls counting as equal. Language defaults to en and Name to
        /// empty, so two fresh instances are equal.
        /// </summary>
        public bool Equals(SoftwareAppDataDocument other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return object.Equals(Language, other.Language)
                && object.Equals(Name, other.Name)
                && object.Equals(Type, other.Type)
                && object.Equals(Content, other.Content);
        }

        public string Content { get; set; }

        public string Type { get; set; }

        public string Language { get; set; } = "en";

        public string Name { get; set; } = string.Empty;
    }
}
