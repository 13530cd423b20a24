namespace Zenlelio.WELVIREL.Suite.Data;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Represents the acquire stage type data processing setting.
/// </summary>
/// <param name="Type">The type.</param>
[ExcludeFromCodeCoverage]
internal readonly record struct AcquireStageTypeDataProcessingSetting(
    Type Type) :
    IAcquireStageTypeDataProcessingSetting
{
    /// <summary>
    /// Gets the validated type.
    /// </summary>
    public Type Type { get; } =
        DataProcessingHelpers.StageTypeSettingValidation<IAcquireDataProcessingStage>(Type);
}
