/*
 * A license product plus a read-write Activate flag.
 */
namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface ILicenseActivatableProduct : IBaseLicenseProduct
    {
        bool Activate { get; set; }
    }
}
