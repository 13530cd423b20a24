/*
 * Processing setting that carries a Type for the release notes stage.
 */
using System;
using System.Runtime.CompilerServices;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IReleaseNotesStageTypeDataProcessingSetting : IDataProcessingSetting
{
    Type Type { get; }
}
