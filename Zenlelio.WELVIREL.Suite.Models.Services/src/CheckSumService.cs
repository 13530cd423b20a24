/*
 * Computes a SHA-256 checksum of a file read through the file service and returns it as hex text,
 * or an empty string when opening or hashing fails.
 */
using System.ComponentModel.Composition;
using System.Security.Cryptography;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services
{
    [Export(typeof(ICheckSumServiceContract))]
    internal class CheckSumService : ICheckSumServiceContract
    {
        private readonly IFileServiceContract _FileService;
        private readonly ILogger<CheckSumService> _Logger;

        [ImportingConstructor]
        public CheckSumService([Import] IFileServiceContract fileService, [Import] ILoggerFactory loggerFactory)
        {
            _FileService = fileService;

            _Logger = loggerFactory.CreateLogger<CheckSumService>();
            _Logger.LogTrace("Service is started");
        }

        public string CalculateCheckSum(string filePath)
        {
            // Null, empty or whitespace paths throw before the try, so callers get that exception
            // instead of an empty result.
            ArgumentException.ThrowIfNullOrWhiteSpace(filePath);

            try
            {
                using var fs = _FileService.OpenRead(filePath);
                var sha256 = SHA256.Create();
                var hash = sha256.ComputeHash(fs);

                // BitConverter gives uppercase pairs joined by dashes, for example "0A-FF";
                // removing the dashes yields "0AFF", so a SHA-256 result is 64 characters.
                return BitConverter.ToString(hash).Replace("-", string.Empty, StringComparison.InvariantCulture);
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Could not calculate checksum for file {file}", filePath);
            }

            // Reached only after an exception was caught and logged; callers must treat an empty
            // string as failure.
            return string.Empty;
        }
    }
}
