/*
 * Carries relative paths, three-string tuples and installation file data as one immutable value.
 */
using System.Diagnostics.CodeAnalysis;


namespace Zenlelio.WELVIREL.Suite.Data;

/// <summary>
/// The generated equality compares list references, not list elements.
/// </summary>
[ExcludeFromCodeCoverage]
internal readonly record struct InstallationFilesDataProcessingPart(IReadOnlyList<string> RelativePathArray, IReadOnlyList<(string, string, string)> RelativePathPartsArray, IReadOnlyList<InstallationFilesData> DataArray) : IInstallationFilesDataProcessingPart;
