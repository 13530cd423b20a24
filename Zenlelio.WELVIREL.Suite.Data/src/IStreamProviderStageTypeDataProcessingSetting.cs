/*
 * Processing setting that carries a Type for the stream provider stage.
 */
using System;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IStreamProviderStageTypeDataProcessingSetting : IDataProcessingSetting
{
    Type Type { get; }
}
