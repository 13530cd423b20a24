/*
 * Request file for apps, carrying a list of configurations that starts empty, with file version
 * and schema address preset in the constructor.
 */
namespace Zenlelio.WELVIREL.Suite.Data
{
    internal sealed class SoftwareAdaptorAppsRequestData : FileData, System.IEquatable<SoftwareAdaptorAppsRequestData>
    {
        public SoftwareAdaptorAppsRequestData()
        {
            FileVersion = "0.1.0";
            Schema = "http://schemas.example:84/docs/API/JsonSchema/Client/schemas/software_adapter_request_schema.json";
        }

        public bool Equals(SoftwareAdaptorAppsRequestData other) => Equals((object)other);

        public ListData<SoftwareAdaptorAppsRequestDataConfiguration> Configurations { get; set; } = new();
    }
}
