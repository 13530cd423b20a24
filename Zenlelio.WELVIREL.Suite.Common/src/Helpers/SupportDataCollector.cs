using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    /// <summary>
    /// Collects the support data of the suite into one zip file: the user's suite folder (logs,
    /// persisted notifications and installations, decrypted so support can read them), the
    /// description, the licensed products and dongles, the attached files, the data of legacy
    /// software and a DxDiag report. Used by the support data service and by the command line
    /// option --collectsupportdata.
    /// </summary>
    public static class SupportDataCollector
    {
        #region Constants

        private const string _SUITE_DATA_DIR = "Suite";
        private const string _ATTACHMENTS_DIR = "Attachments";
        private const string _DESCRIPTION_FILE_NAME = "Description.txt";
        private const string _PRODUCT_LICENSES_FILE_NAME = "ProductLicenses.csv";
        private const string _DONGLES_FILE_NAME = "Dongles.txt";
        private const string _DXDIAG_FILE_NAME = "DxDiag.txt";
        private const int _DXDIAG_TIMEOUT = 2 * 60 * 1000;

        #endregion

        #region Methods

        /// <summary>
        /// Collects the data and returns the path of the zip file. Without <paramref name="filePath"/>
        /// the zip file is written to the desktop; an existing file is replaced.
        /// </summary>
        public static async Task<string> CollectDataAsync(
            string filePath = null,
            string descriptionText = null,
            IReadOnlyList<string> additionalFilesToSave = null,
            Func<string, Task> collectLegacySoftwareSupportDataAsync = null,
            Func<IReadOnlyList<string>> collectProductLicenses = null,
            Func<IReadOnlyList<string>> collectDongles = null,
            IDataEncryptionServiceContract encryptionService = null)
        {
            ArgumentNullException.ThrowIfNull(encryptionService);

            var timeStamp = DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);
            filePath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), $"SupportData_{EnvironmentPaths.MachineName}_{timeStamp}.zip");

            var tempDirectory = Path.Combine(EnvironmentPaths.SuiteTempDirectory, $"SupportData_{timeStamp}_{Guid.NewGuid():N}");
            Directory.CreateDirectory(tempDirectory);

            try
            {
                CopySuiteData(EnvironmentPaths.SuiteAppUserDirectory, Path.Combine(tempDirectory, _SUITE_DATA_DIR), encryptionService);

                if (!string.IsNullOrWhiteSpace(descriptionText))
                {
                    await File.WriteAllTextAsync(Path.Combine(tempDirectory, _DESCRIPTION_FILE_NAME), descriptionText, Encoding.UTF8).ConfigureAwait(false);
                }

                if (collectProductLicenses != null)
                {
                    await File.WriteAllLinesAsync(Path.Combine(tempDirectory, _PRODUCT_LICENSES_FILE_NAME), collectProductLicenses(), Encoding.UTF8).ConfigureAwait(false);
                }

                if (collectDongles != null)
                {
                    await File.WriteAllLinesAsync(Path.Combine(tempDirectory, _DONGLES_FILE_NAME), collectDongles(), Encoding.UTF8).ConfigureAwait(false);
                }

                if (additionalFilesToSave?.Count > 0)
                {
                    var attachmentsDirectory = Path.Combine(tempDirectory, _ATTACHMENTS_DIR);
                    Directory.CreateDirectory(attachmentsDirectory);
                    foreach (var file in additionalFilesToSave)
                    {
                        CopySharedFile(file, Path.Combine(attachmentsDirectory, Path.GetFileName(file)));
                    }
                }

                if (collectLegacySoftwareSupportDataAsync != null)
                {
                    await collectLegacySoftwareSupportDataAsync(tempDirectory).ConfigureAwait(false);
                }

                await WriteDxDiagReportAsync(Path.Combine(tempDirectory, _DXDIAG_FILE_NAME)).ConfigureAwait(false);

                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                ZipFile.CreateFromDirectory(tempDirectory, filePath);

                return filePath;
            }
            finally
            {
                Directory.Delete(tempDirectory, true);
            }
        }

        /// <summary>
        /// Copies the user's suite folder. Persisted notifications and installations are stored
        /// encrypted for the user, so they are written decrypted; a file that cannot be decrypted
        /// is left out.
        /// </summary>
        private static void CopySuiteData(string sourceDirectory, string destinationDirectory, IDataEncryptionServiceContract encryptionService)
        {
            if (!Directory.Exists(sourceDirectory))
            {
                return;
            }

            var encryptedDirectories = new[] { EnvironmentPaths.SuiteAppUserNotificationsDirectory, EnvironmentPaths.SuiteAppUserInstallationsDirectory };

            foreach (var sourceFile in Directory.EnumerateFiles(sourceDirectory, "*", SearchOption.AllDirectories).ToList())
            {
                var destinationFile = Path.Combine(destinationDirectory, Path.GetRelativePath(sourceDirectory, sourceFile));
                Directory.CreateDirectory(Path.GetDirectoryName(destinationFile)!);

                if (encryptedDirectories.Any(directory => sourceFile.StartsWith(directory + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)))
                {
                    var decrypted = encryptionService.Decrypt(File.ReadAllBytes(sourceFile), true);
                    if (decrypted != null)
                    {
                        File.WriteAllText(destinationFile, decrypted, Encoding.UTF8);
                    }
                }
                else
                {
                    CopySharedFile(sourceFile, destinationFile);
                }
            }
        }

        /// <summary>
        /// Copies a file that another process may hold open for writing, such as a log file.
        /// </summary>
        private static void CopySharedFile(string sourceFile, string destinationFile)
        {
            using var source = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            using var destination = new FileStream(destinationFile, FileMode.Create, FileAccess.Write);
            source.CopyTo(destination);
        }

        /// <summary>
        /// Writes the DirectX diagnostic report; a report that cannot be made is left out.
        /// </summary>
        private static async Task WriteDxDiagReportAsync(string reportFile)
        {
            try
            {
                using var process = Process.Start(new ProcessStartInfo("dxdiag", $"/t \"{reportFile}\"") { UseShellExecute = false, CreateNoWindow = true });
                if (process != null)
                {
                    using var cancellation = new CancellationTokenSource(_DXDIAG_TIMEOUT);
                    await process.WaitForExitAsync(cancellation.Token).ConfigureAwait(false);
                }
            }
            catch (Exception ex) when (ex is System.ComponentModel.Win32Exception or OperationCanceledException)
            {
                Trace.TraceWarning($"DxDiag report is not available: {ex.Message}");
            }
        }

        #endregion
    }
}
