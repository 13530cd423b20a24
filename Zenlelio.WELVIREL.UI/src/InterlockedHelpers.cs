using System;
using System.ComponentModel;
using System.Threading;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Hidden from IntelliSense; the members operate on caller-owned fields passed by ref, so every
    /// writer of a field must go through these helpers or Interlocked for the atomicity to hold.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class InterlockedHelpers
    {
        /// <summary>
        /// Returns the value of a 64-bit field as an atomic operation.
        /// </summary>
        public static Int64 GetLongThreadSafe(this ref Int64 field)
        {
            return Interlocked.Read(ref field);
        }

        /// <summary>
        /// Adds the specified delta to a field and assigns the result as an atomic operation.
        /// </summary>
        /// <returns>The new value stored in the field after adding the delta.</returns>
        public static Int64 AddLongThreadSafe(ref Int64 field, Int64 delta)
        {
            SpinWait sw = new SpinWait();
            while (true)
            {
                // A plain read may be stale or torn on 32-bit; the compare-exchange below only
                // commits if the field still equals this snapshot, so a bad read just costs one
                // retry.
                Int64 oldValue = field;
                // Unchecked arithmetic: Int64.MaxValue + 1 wraps to Int64.MinValue rather than
                // throwing.
                Int64 newValue = oldValue + delta;
                Int64 expectedValue = Interlocked.CompareExchange(ref field, newValue, oldValue);
                if (expectedValue == oldValue)
                {
                    return newValue;
                }
                // Another thread changed the field between the read and the exchange; back off,
                // then re-read and recompute from the fresh value.
                sw.SpinOnce();
            }
        }

        /// <summary>
        /// Sets a field to a new value and returns the original value as an atomic operation.
        /// </summary>
        /// <returns>The original value stored in the field.</returns>
        public static Int64 ExchangeLongThreadSafe(this ref Int64 field, Int64 newValue)
        {
            SpinWait sw = new SpinWait();
            var oldValue = field;
            while (true)
            {
                var expectedValue = Interlocked.CompareExchange(ref field, newValue, oldValue);
                if (expectedValue == oldValue)
                {
                    return expectedValue;
                }
                // Retry with the value actually found, so the next attempt usually succeeds
                // without a separate read.
                oldValue = expectedValue;
                sw.SpinOnce();
            }
        }

        /// <summary>
        /// Return field value as an atomic operation.
        /// </summary>
        public static TObj GetObjectThreadSafe<TObj>(ref TObj field)
            where TObj : class
        {
            // Swapping null for null never alters the field, but returns its current reference
            // with a full fence.
            return Interlocked.CompareExchange(ref field, null, null);
        }

        /// <summary>
        /// Sets a field to a new value and returns the original value as an atomic operation.
        /// </summary>
        /// <returns>The original value stored in the field.</returns>
        public static TObj ExchangeObjectThreadSafe<TObj>(ref TObj field, TObj newValue)
            where TObj : class
        {
            SpinWait sw = new SpinWait();
            // Starting from null means the first attempt only succeeds on an empty field;
            // otherwise it yields the current reference for the retry.
            TObj oldValue = null;
            while (true)
            {
                TObj expectedValue = Interlocked.CompareExchange(ref field, newValue, oldValue);
                if (expectedValue == oldValue)
                {
                    return expectedValue;
                }
                oldValue = expectedValue;
                sw.SpinOnce();
            }
        }
    }
}
