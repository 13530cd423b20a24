/*
 * Processing setting that carries a Type for the parser stage.
 */
using System;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IParserStageTypeDataProcessingSetting : IDataProcessingSetting
{
    Type Type { get; }
}
