/*
 * Wraps CodeMeter's CmTime so it can be used through ICodeMeterTime, treating a seconds count of
 * zero as no time set. GetMinTime and CompareTo let license code pick the earliest real expiry
 * among several times.
 */
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.LicenseManager;

internal class CodeMeterTime : CodeMeter.CmTime, ICodeMeterTime
{
    public CodeMeterTime()
    {
        SetTime(0);
    }

    public CodeMeterTime(uint time) : base(time)
    {
        SetTime(time);
    }
    public CodeMeterTime(CodeMeter.CmTime cmTime) : base(cmTime)
    {
        SetTime(cmTime.GetTime());
    }

    /// <summary>
    /// Converts to UTC first, copies the calendar fields, then stores GetTime's result as the
    /// seconds count.
    /// </summary>
    public CodeMeterTime(System.DateTime dateTime)
    {
        dateTime = dateTime.ToUniversalTime();
        Year = (ushort)dateTime.Year;
        Month = (ushort)dateTime.Month;
        Day = (ushort)dateTime.Day;
        Hours = (ushort)dateTime.Hour;
        Minutes = (ushort)dateTime.Minute;
        Seconds = (ushort)dateTime.Second;
        SecondsSince01_01_2000 = GetTime();
    }

    public DateTime ToDateTime() => GetDateTime();

    /// <summary>
    /// Zero on either side means unset, so the other time is returned. Otherwise the earlier one
    /// wins, and a tie returns secondTime because CompareTo gives 0, not -1; for example, 100
    /// against 100 returns the argument.
    /// </summary>
    public ICodeMeterTime GetMinTime(ICodeMeterTime secondTime)
    {
        if (secondTime.SecondsSince01012000 == 0)
        {
            return this;
        }
        if (SecondsSince01_01_2000 == 0)
        {
            return secondTime;
        }
        if (CompareTo(secondTime) == -1)
        {
            return this;
        }
        return secondTime;
    }

    /// <summary>
    /// Compares the raw seconds from GetTime and returns exactly -1, 0 or 1, which GetMinTime
    /// relies on when it tests for -1.
    /// </summary>
    public int CompareTo(ICodeMeterTime other)
    {
        if (GetTime() == other.GetTime())
        {
            return 0;
        }
        if (GetTime() < other.GetTime())
        {
            return -1;
        }
        return 1;
    }

    public uint SecondsSince01012000 => SecondsSince01_01_2000;

    uint ICodeMeterTime.GetTime()
    {
        return GetTime();
    }
}
