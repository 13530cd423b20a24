using System.Collections.Generic;

using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data;

#region Interfaces

#region IDataProcessingSetting

/// <summary>
/// Interface representing a setting for data processing.
/// </summary>
interface IDataProcessingSetting : ILocalizable;
#endregion

#region IDataProcessingSettingsManager

/// <summary>
/// Interface for managing data processing settings.
/// </summary>
interface IDataProcessingSettingsManager : IAsyncDisposable
{
  #region Properties

  /// <summary>
  /// Gets a read-only collection of data processing settings.
  /// </summary>
  IReadOnlyCollection<IDataProcessingSetting> Settings { get; }

  #endregion

  #region Methods

  /// <summary>
  /// Loads the settings asynchronously.
  /// </summary>
  ValueTask LoadAsync();
  #endregion
}
#endregion

#region IConfigurationDataProcessingSetting

/// <summary>
/// Represents a configuration setting for base path used in data processing.
/// </summary>
interface IBasePathDataProcessingSetting : IDataProcessingSetting
{
  #region Properties

  /// <summary>
  /// Gets the base path used in data processing.
  /// </summary>
  string BasePath { get; }
  #endregion
}
#endregion

#region IRelativePathProviderDataProcessingSetting

/// <summary>
/// Represents a setting for the relative path provider in data processing.
/// </summary>
interface IRelativePathProviderDataProcessingSetting : IDataProcessingSetting
{
  #region Properties

  /// <summary>
  /// Gets the relative path provider.
  /// </summary>
  IRelativePathProvider RelativePathProvider { get; }

  #endregion
}
#endregion

#endregion
