/*
 * Resolves installer, uninstaller and tool paths asynchronously; each call returns the file name,
 * the arguments, a verification result and a signer error message.
 */
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

public interface IFileVerificationServiceContract
{
    Task<(string fileName, string arguments, FileVerificationResult result, string signerErrorMessage)> GetValidInstallerPathAsync(string basePath, string installationFilesContent);

    /// <summary>
    /// Here installationFilesContent is optional and defaults to null, unlike in the installer
    /// lookup.
    /// </summary>
    Task<(string fileName, string arguments, FileVerificationResult result, string signerErrorMessage)> GetValidUninstallerPathAsync(string softwareContent, string dependenciesContent, string installationFilesContent = null);

    Task<(string fileName, string arguments, FileVerificationResult result, string signerErrorMessage)> GetValidToolPathAsync(string toolFileName, string toolArguments);
}
