/*
 * Processing setting that carries a Type for the installation files stage.
 */
using System;
using System.Runtime.CompilerServices;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IInstallationFilesStageTypeDataProcessingSetting : IDataProcessingSetting
{
    Type Type { get; }
}
