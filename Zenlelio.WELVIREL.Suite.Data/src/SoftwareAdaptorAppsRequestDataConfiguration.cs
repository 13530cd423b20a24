/*
 * One configuration entry in the apps request, with its own field-by-field equality instead of
 * delegating to the object overload.
 */
namespace Zenlelio.WELVIREL.Suite.Data
{
    internal sealed class SoftwareAdaptorAppsRequestDataConfiguration : Data, System.IEquatable<SoftwareAdaptorAppsRequestDataConfiguration>
    {
        /// <summary>
        /// Two entries match when all six string properties are equal under ordinal, case-sensitive
        /// comparison, and null matches only null. For example, ProductName values abc and ABC make
        /// the entries unequal.
        /// </summary>
        public bool Equals(SoftwareAdaptorAppsRequestDataConfiguration other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return object.Equals(Name, other.Name)
                && object.Equals(Id, other.Id)
                && object.Equals(ProductName, other.ProductName)
                && object.Equals(ProductId, other.ProductId)
                && object.Equals(CommandlineForLicenses, other.CommandlineForLicenses)
                && object.Equals(CommandlineForApps, other.CommandlineForApps);
        }

        public string Name { get; set; }

        public string Id { get; set; }

        public string ProductName { get; set; }

        public string ProductId { get; set; }

        public string CommandlineForLicenses { get; set; }

        public string CommandlineForApps { get; set; }
    }
}
