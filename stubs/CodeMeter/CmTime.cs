// Stand-in for the outside CodeMeter .NET API: CmTime, a UTC time counted in seconds since
// 1 January 2000 (0 means not set), with its calendar fields.

namespace CodeMeter
{
    public class CmTime
    {
        private static readonly DateTime _Epoch = new(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public CmTime()
        {
            SetTime(0);
        }

        public CmTime(uint time)
        {
            SetTime(time);
        }

        public CmTime(CmTime cmTime)
        {
            SetTime(cmTime.GetTime());
        }

        public ushort Year { get; set; }
        public ushort Month { get; set; }
        public ushort Day { get; set; }
        public ushort Hours { get; set; }
        public ushort Minutes { get; set; }
        public ushort Seconds { get; set; }
        public uint SecondsSince01_01_2000 { get; set; }

        /// <summary>
        /// Seconds since 1 January 2000 worked out from the calendar fields; fields before 2000
        /// give 0.
        /// </summary>
        public uint GetTime()
        {
            if (Year < 2000)
            {
                return 0;
            }

            return (uint)(GetDateTime() - _Epoch).TotalSeconds;
        }

        public void SetTime(uint time)
        {
            SecondsSince01_01_2000 = time;
            DateTime dateTime = _Epoch.AddSeconds(time);
            Year = (ushort)dateTime.Year;
            Month = (ushort)dateTime.Month;
            Day = (ushort)dateTime.Day;
            Hours = (ushort)dateTime.Hour;
            Minutes = (ushort)dateTime.Minute;
            Seconds = (ushort)dateTime.Second;
        }

        public DateTime GetDateTime()
        {
            if (Year < 2000)
            {
                return _Epoch;
            }

            return new DateTime(Year, Month, Day, Hours, Minutes, Seconds, DateTimeKind.Utc);
        }
    }
}
