/*
 * Processing setting that carries a Type for the software index stage.
 */
using System;
using System.Runtime.CompilerServices;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface ISoftwareIndexStageTypeDataProcessingSetting : IDataProcessingSetting
{
    Type Type { get; }
}
