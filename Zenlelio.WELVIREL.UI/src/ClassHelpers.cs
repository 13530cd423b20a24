/*
 * Folds any number of objects' hash codes into one combined hash, so argument order changes the
 * result.
 */
using System.Linq;

namespace Zenlelio.WELVIREL.UI
{
    internal static class ClassHelpers
    {
        public static int GetHashCode(params object[] data)
        {
            if (data == null)
            {
                return 0;
            }

            // Each step is acc*33 XOR the item's hash, with null items as 0; for ints 1, 2: 0^1=1,
            // then 33^2=35.
            return data.Aggregate(0, (acc, item) => (acc << 5) + acc ^ (item?.GetHashCode() ?? 0));
        }
    }
}
