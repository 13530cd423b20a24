namespace Zenlelio.WELVIREL.Suite.Data;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Represents the software index data processing part.
/// </summary>
[ExcludeFromCodeCoverage]
internal readonly record struct SoftwareIndexDataProcessingPart(
    string RelativePath,
    SoftwareIndexData Data) :
    ISoftwareIndexDataProcessingPart;
