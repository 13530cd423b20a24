using System.Threading;

namespace VelvoTro.TelemetryNetCommon
{
    public static class InterlockedHelpers
    {
        /// <summary>
        /// Returns the field value as an atomic operation.
        /// </summary>
        public static TObj GetObjectThreadSafe<TObj>(ref TObj field) where TObj : class
        {
            return Interlocked.CompareExchange(ref field, null, null);
        }

        /// <summary>
        /// Sets the field to a new value and returns the original value as an atomic operation.
        /// </summary>
        public static TObj ExchangeObjectThreadSafe<TObj>(ref TObj field, TObj newValue) where TObj : class
        {
            return Interlocked.Exchange(ref field, newValue);
        }

        public static long GetLongThreadSafe(ref long field)
        {
            return Interlocked.Read(ref field);
        }

        public static long ExchangeLongThreadSafe(ref long field, long newValue)
        {
            return Interlocked.Exchange(ref field, newValue);
        }
    }
}
