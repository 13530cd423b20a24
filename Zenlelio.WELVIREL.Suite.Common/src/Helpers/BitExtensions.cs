/*
 * Bit helpers for uint, int and byte: each checks the bit index against the type's width, builds a
 * single-bit mask by shifting 1, and then tests or sets that bit. GetSetBits walks every index of
 * a uint.
 */
namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    internal static class BitExtensions
    {
        /// <summary>
        /// Yields indices in ascending order from 0 to 31. For example, 10 (binary 1010) gives 1
        /// then 3, and 0 gives nothing.
        /// </summary>
        public static IEnumerable<byte> GetSetBits(this uint value)
        {
            for (byte i = 0; i <= GetMaxBitIndex(sizeof(uint)); i++)
            {
                if (value.IsBitSet(i))
                {
                    yield return i;
                }
            }
        }

        public static bool IsBitSet(this uint value, byte bitIndex)
        {
            if (bitIndex > GetMaxBitIndex(sizeof(uint)))
            {
                throw new ArgumentOutOfRangeException(nameof(bitIndex));
            }

            uint bitMask = (uint)1 << bitIndex;

            return (value & bitMask) == bitMask;
        }

        /// <summary>
        /// Returns a new value and leaves the argument as it was; for example, SetBit(5, 1) gives 5
        /// | 2 = 7.
        /// </summary>
        public static uint SetBit(this uint value, byte bitIndex)
        {
            if (bitIndex > GetMaxBitIndex(sizeof(uint)))
            {
                throw new ArgumentOutOfRangeException(nameof(bitIndex));
            }

            uint bitMask = (uint)1 << bitIndex;

            return value | bitMask;
        }

        public static bool IsBitSet(this int value, byte bitIndex)
        {
            if (bitIndex > GetMaxBitIndex(sizeof(int)))
            {
                throw new ArgumentOutOfRangeException(nameof(bitIndex));
            }

            // For index 31 the mask is int.MinValue, and the test still holds because it compares
            // the whole mask, not the sign.
            int bitMask = 1 << bitIndex;

            return (value & bitMask) == bitMask;
        }

        public static bool IsBitSet(this byte value, byte bitIndex)
        {
            if (bitIndex > GetMaxBitIndex(sizeof(byte)))
            {
                throw new ArgumentOutOfRangeException(nameof(bitIndex));
            }

            int bitMask = 1 << bitIndex;

            return (value & bitMask) == bitMask;
        }

        /// <summary>
        /// Highest valid bit index for a type of the given byte size: 4 bytes gives 31 and 1 byte
        /// gives 7.
        /// </summary>
        private static int GetMaxBitIndex(int byteSizeOfType)
        {
            const int BitsPerByte = 8;

            return byteSizeOfType * BitsPerByte - 1;
        }
    }
}
