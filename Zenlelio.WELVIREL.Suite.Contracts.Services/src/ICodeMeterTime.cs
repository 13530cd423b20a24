/*
 * Comparable time value that converts to DateTime or to raw uint seconds; GetMinTime returns the
 * smaller of two times.
 */
using System;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface ICodeMeterTime : IComparable<ICodeMeterTime>
    {
        DateTime ToDateTime();
        ICodeMeterTime GetMinTime(ICodeMeterTime secondTime);

        uint GetTime();

        uint SecondsSince01012000 { get; }
    }
}
