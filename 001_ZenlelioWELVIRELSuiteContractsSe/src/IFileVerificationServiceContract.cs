using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Each result carries the file and arguments that were chosen, the verification outcome and a text
/// explaining it.
/// </summary>
public interface IFileVerificationServiceContract
{
    Task<(string usedFileName, string usedArguments, FileVerificationResult fileVerificationResult, string details)> GetValidInstallerPathAsync(string basePath, string installationFilesContent);

    /// <summary>
    /// installationFilesContent is optional for uninstalling.
    /// </summary>
    Task<(string usedFileName, string usedArguments, FileVerificationResult verificationResult, string details)> GetValidUninstallerPathAsync(string softwareContent, string dependenciesContent, string installationFilesContent = null);

    Task<(string usedFileName, string usedArguments, FileVerificationResult verificationResult, string details)> GetValidToolPathAsync(string toolFileName, string toolArguments);
}
