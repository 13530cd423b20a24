/*
 * Turns a directory validation result into the localized message shown for it, or null when there
 * is nothing to report. Each listed failure has its own message key.
 */
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Helpers;

/// <summary>
/// Any value without its own arm, including a value cast from an integer outside the enum, falls to
/// the generic invalid-path message rather than to null.
/// </summary>
public static class DirectoryValidationResultExtensions
{
    /// <summary>
    /// The message shown for a directory that failed validation; a valid directory has none.
    /// </summary>
    public static ILocalizationData? ToErrorMessage(this DirectoryValidationResult result) => result switch
    {
        DirectoryValidationResult.Valid => null,
        DirectoryValidationResult.DoesNotExist => new ResourcesLocalizationData(LocalizationKey.DirectoryValidation_NotExisting),
        DirectoryValidationResult.PathTooLong => new ResourcesLocalizationData(LocalizationKey.DirectoryValidation_PathTooLong),
        DirectoryValidationResult.NoWriteAccess => new ResourcesLocalizationData(LocalizationKey.DirectoryValidation_PathNotWritable),
        _ => new ResourcesLocalizationData(LocalizationKey.DirectoryValidation_InvalidPath),
    };
}
