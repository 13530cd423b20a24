/*
 * Processing part that exposes relative paths, their folder, folder version and sub-version
 * triples, and a list of optionality flags.
 */
using System;
using System.Collections.Generic;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IRelativePathDataProcessingPart : IDataProcessingPart
{
    IReadOnlyList<String> RelativePathArray { get; }
    IReadOnlyList<(String Folder, String FolderVersion, String FolderSubVersion)> RelativePathPartsArray { get; }
    IReadOnlyList<Boolean> OptionalityFlagArray { get; }
}
