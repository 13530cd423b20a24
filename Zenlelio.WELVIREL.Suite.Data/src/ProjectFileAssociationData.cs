/*
 * Describes which project file belongs to a software name, major version and id. Every new
 * instance starts with the file version and schema address set below, and with a display name of
 * unknown until one is assigned.
 */
namespace Zenlelio.WELVIREL.Suite.Data
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class ProjectFileAssociationData : FileData, System.IEquatable<ProjectFileAssociationData>
    {
        public string DisplayName { get; set; } = "unknown";

		public ProjectFileAssociationData()
        {
            FileVersion = "0.1.0";
            Schema = "http://schemas.example:84/docs/API/JsonSchema/Client/schemas/project_file_association_schema.json";
        }

        public bool Equals(ProjectFileAssociationData other) => Equals((object)other);

        public string SoftwareName { get; set; }

        public string MajorVersion { get; set; }

        public string Id { get; set; }

        public string ProjectFile { get; set; }
    }
}
