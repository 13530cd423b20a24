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

// IRelativePathDataProcessingPart, IVersionIndexDataProcessingPart and ISoftwareIndexDataProcessingPart are built from
// their own files (the copies the part records implement).

#endregion
