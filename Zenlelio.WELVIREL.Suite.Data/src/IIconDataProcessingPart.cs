/*
 * Processing part that exposes icon strings alongside relative paths and their folder, folder
 * version and sub-version triples.
 */
using System;
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IIconDataProcessingPart : IDataProcessingPart
{
    IReadOnlyList<String> RelativePathArray { get; }
    IReadOnlyList<(String Folder, String FolderVersion, String FolderSubVersion)> RelativePathPartsArray { get; }
    IReadOnlyList<String> IconsArray { get; }
}
