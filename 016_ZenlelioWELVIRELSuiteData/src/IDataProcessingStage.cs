using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data;

#region Interfaces

#region IDataProcessingStage

/// <summary>
/// Represents a stage of data processing asynchronously.
/// </summary>
interface IDataProcessingStage : ILocalizable, IAsyncDisposable
{
  #region Properties

  /// <summary>
  /// Gets the status of the data processing.
  /// </summary>
  DataProcessingStatus Status { get; }
  #region Properties Settings
  /// <summary>
  /// Gets the desired settings for running the stage.
  /// </summary>
  IReadOnlyList<Type> DesiredSettings { get; }

  /// <summary>
  /// Gets the input settings for the stage.
  /// </summary>
  IReadOnlyList<IDataProcessingSetting> InputSettings { get; }

  /// <summary>
  /// Gets the output settings for the stage.
  /// </summary>
  IReadOnlyList<IDataProcessingSetting> OutputSettings { get; }

  #region Methods

  /// <summary>
  /// Finalizes the data processing stage asynchronously.
  /// </summary>
  Task FinalizeAsync();

  #endregion

  #endregion
  #region Properties Parts
  /// <summary>
  /// Gets the desired parts for data processing.
  /// </summary>
  IReadOnlyList<Type> DesiredParts { get; }

  /// <summary>
  /// Gets the input parts for data processing.
  /// </summary>
  IReadOnlyList<IDataProcessingPart> InputParts { get; }

  /// <summary>
  /// Gets the output parts for data processing.
  /// </summary>
  IReadOnlyList<IDataProcessingPart> OutputParts { get; }

  /// <summary>
  /// Transforms the data asynchronously based on the specified settings and parts.
  /// </summary>
  Task TransformAsync();
  #endregion
  #endregion
}
#endregion

#region IProjectRelativePathDataProcessingStage

/// <summary>
/// Represents a stage in the data processing pipeline that operates with a relative path provider.
/// </summary>
interface IRelativePathDataProcessingStage : IDataProcessingStage;


/// <summary>
/// Represents a stage in the project data processing pipeline that uses a relative path provider.
/// </summary>
interface IArchiveRelativePathDataProcessingStage : IRelativePathDataProcessingStage;


/// <summary>
/// Represents a stage in the project data processing pipeline that uses a relative path provider.
/// </summary>
interface IDependenciesRelativePathDataProcessingStage : IRelativePathDataProcessingStage;


/// <summary>
/// Represents a stage in the project data processing pipeline that uses a relative path provider.
/// </summary>
interface IConfigurationRelativePathDataProcessingStage : IRelativePathDataProcessingStage;
#endregion

#region IDataProcessingStageFactory

/// <summary>
/// Factory interface for creating data processing stages.
/// </summary>
interface IDataProcessingStageFactory : IDisposable
{
  #region Properties

  /// <summary>
  /// Gets the stages of data processing.
  /// </summary>
  IReadOnlyCollection<IDataProcessingStage> Stages { get; }
  #endregion

  #region Methods

  /// <summary>
  /// Loads the stage asynchronously.
  /// </summary>
  Task LoadAsync();
  #endregion
}
#endregion

#endregion
