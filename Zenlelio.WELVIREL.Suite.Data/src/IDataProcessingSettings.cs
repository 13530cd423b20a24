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

    // IBasePathDataProcessingSetting is built from its identical copy in IDataProcessingSetting.cs.
}
