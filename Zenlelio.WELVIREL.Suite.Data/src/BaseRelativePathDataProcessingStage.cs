using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data;

#region Classes

#region BaseRelativePathDataProcessingStage

/// <summary>
/// Serves as the base class for all relative path data processing stages in the project.
/// It provides fundamental functionality that is shared among different data processing operations 
/// related to IRelativePathProvider in the project.
/// </summary>
abstract class BaseRelativePathDataProcessingStage : DataProcessingStage, IRelativePathDataProcessingStage
{
  #region Fields

  /// <summary>
  /// Provides paths relative to a project file.
  /// </summary>
  protected IRelativePathProvider? _RelativePathProvider;
  #endregion

  #region Methods
  /// <inheritdoc/>
  protected sealed override async Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)> SetupAsyncInt(
    IReadOnlyList<IDataProcessingSetting> settings,
    CancellationToken cancellationToken)
  {
    // The provider must be resolved before the base setup runs, so a missing provider faults the
    // stage without running the shared setup.
    var status = DataProcessingStatus.Initializing;
    InternalStatus = status;

    // Exactly one relative path provider setting with a non-null provider is required; the value
    // is stored in the field for the transform step.
    if (!GetSingleSettingValue<IRelativePathProviderDataProcessingSetting, IRelativePathProvider>(settings, 
      setting => setting.RelativePathProvider,
      provider => provider != null,
      out _RelativePathProvider, out _, out var error))
    {
      status = DataProcessingStatus.Faulted;
      InternalStatus = status;
      return (settings, new[] { error });
    }

    return await base.SetupAsyncInt(settings, cancellationToken).ConfigureAwait(false);
  }

  #endregion

}
#endregion
#endregion
