/*
 * Data with a file version and a raw content string, equatable with any IData.
 */
using System;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IFileData : IData, IEquatable<IData>
{
    String FileVersion { get; }
    String RawContent { get; }
}
