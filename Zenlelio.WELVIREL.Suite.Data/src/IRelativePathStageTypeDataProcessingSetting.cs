/*
 * Processing setting that carries a Type for the relative path stage.
 */
using System;
using System.Runtime.CompilerServices;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IRelativePathStageTypeDataProcessingSetting : IDataProcessingSetting
{
    Type Type { get; }
}
