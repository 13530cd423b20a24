/*
 * Checks whether a file is supported and installs an add-on from it.
 */
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface ILegacyAddOnInstallerServiceContract
    {
        Task InstallAddOnAsync(string filePath);
        bool IsFileSupported(string filePath);
    }
}
