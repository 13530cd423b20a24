/*
 * Processing setting that carries a Type for the version index stage.
 */
using System;
using System.Runtime.CompilerServices;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IVersionIndexStageTypeDataProcessingSetting : IDataProcessingSetting
{
    Type Type { get; }
}
