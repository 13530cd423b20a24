using System;

namespace Zenlelio.WELVIREL.Suite.Data
{
    /// <summary>
    /// Names the type used for the acquire stage, chosen from settings rather than fixed in code.
    /// </summary>
    internal interface IAcquireStageTypeDataProcessingSetting : IDataProcessingSetting
    {
        Type Type { get; }
    }

    internal interface ICompactUpdateSourceStageTypeDataProcessingSetting : IDataProcessingSetting
    {
        Type Type { get; }
    }

    /// <summary>
    /// Base path against which relative paths are resolved.
    /// </summary>
    internal interface IBasePathDataProcessingSetting : IDataProcessingSetting
    {
        string BasePath { get; }
    }
}
