/*
 * Result of a license export: a success flag, the file name, its text content, and a localized
 * error message.
 */
using JetBrains.Annotations;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    [PublicAPI]
    public readonly record struct LicenseExportResponse(
        bool IsSuccessful,
        string FileName,
        string FileContent,
        ILocalizationData ErrorMessage
    );
}
