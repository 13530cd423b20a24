/*
 * Request file listing the dependencies of a software adapter. It starts with an empty
 * DependentFrom list and the same file version and schema address as the apps request, and reuses
 * the dependency entry type of the dependencies document.
 */
namespace Zenlelio.WELVIREL.Suite.Data
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class SoftwareAdapterDependenciesData : FileData, System.IEquatable<SoftwareAdapterDependenciesData>
    {
        public ListData<DependenciesDataDependency> DependentFrom { get; set; } = new();

        public SoftwareAdapterDependenciesData()
        {
            FileVersion = "0.1.0";
            Schema = "http://schemas.example:84/docs/API/JsonSchema/Client/schemas/software_adapter_request_schema.json";
        }

        public bool Equals(SoftwareAdapterDependenciesData other) => Equals((object)other);
    }
}
