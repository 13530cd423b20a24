using System;
using System.Linq;
using System.Security.Cryptography;
using System.Collections.Generic;

using Zenlelio.WELVIREL.Suite.Base;
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.Data;

#region Interfaces

#region IDataProcessingPart

/// <summary>
/// Represents a part of the data processing pipeline.
/// </summary>
interface IDataProcessingPart : ILocalizable;

#endregion

#region IBaseVersionIndexDataProcessingPart

/// <summary>
/// Represents a part of data processing related to a version index in the core pipeline.
/// </summary>
interface IBaseVersionIndexDataProcessingPart : IDataProcessingPart
{
  #region Properties

  /// <summary>
  /// Gets the version index data of the version index data processing part.
  /// </summary>
  IReadOnlyList<VersionIndexData> DataArray { get; }
  #endregion
}
#endregion

#region IRelativePathCoreDataProcessingPart

/// <summary>
/// Represents a core data processing part that uses relative paths.
/// </summary>
interface IRelativePathDataProcessingPart : IDataProcessingPart
{
  #region Properties

  /// <summary>
  /// Gets the relative path of the data processing part.
  /// </summary>
  IReadOnlyList<string> RelativePathArray { get; }

  /// <summary>
  /// Gets the archive, dependencies and version of the data processing part.
  /// </summary>
  IReadOnlyList<(string Archive, string Dependencies, string Version)> RelativePathPartsArray { get; }

  /// <summary>
  /// Gets a value indicating whether the data processing part is users relative path.
  /// </summary>
  IReadOnlyList<bool> IsUsersRelativePathArray { get; }

  #region Methods
  /// <summary>
  /// Tries to get the relative path parts from the current data processing part.
  /// </summary>
  bool TryGetRelativePathParts(string item, out (string Archive, string Dependencies, string Version) parts);
  #endregion
  #endregion
}
#endregion

#region IVersionIndexDataProcessingPart

/// <summary>
/// Represents a part of data processing related to a version index.
/// </summary>
interface IVersionIndexDataProcessingPart : IBaseVersionIndexDataProcessingPart
{
  #region Properties

  /// <summary>
  /// Gets the relative path parts of the data processing part.
  /// </summary>
  IReadOnlyList<(string Archive, string Dependencies, string Version)> RelativePathPartsArray { get; }
  #endregion
}
#endregion

#region ISoftwareIndexDataProcessingPart

/// <summary>
/// Represents a part of data processing related to a software index.
/// </summary>
interface ISoftwareIndexDataProcessingPart : IDataProcessingPart, IDisposable
{
  #region Properties

  /// <summary>
  /// Gets the data associated with the data processing part of the software index.
  /// </summary>
  SoftwareIndexData Data { get; }
  #endregion
}
#endregion

#endregion
