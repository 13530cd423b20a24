/*
 * IFileData whose RawContent can also be set; this settable property hides the read-only member it
 * inherits.
 */
using System;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IFileDataExt : IFileData
{
    new String RawContent { get; set; }
}
