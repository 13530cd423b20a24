/*
 * Contract for writing a registry value and ending the admin-rights process.
 */
namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface IAdminRegistryToolServiceContract
    {
        void SetValueInRegistry(string key, string name, object value);
        void ExitAdminRightsProcess();
    }
}
