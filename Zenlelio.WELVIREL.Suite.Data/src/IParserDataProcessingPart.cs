/*
 * Processing part that exposes IFileDataParser instances alongside a list of relative paths and a
 * list of folder, folder version and sub-version triples. Each parser turns a relative path into
 * IFileData plus an optional error.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Buffers;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Data.DataParser;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IParserDataProcessingPart : IDataProcessingPart
{
    IReadOnlyList<String> RelativePathArray { get; }
    IReadOnlyList<(String Folder, String FolderVersion, String FolderSubVersion)> RelativePathPartsArray { get; }
    IReadOnlyList<IFileDataParser> ParsersArray { get; }
}
