/*
 * Holds four values set once in the constructor and exposed through get-only properties. Equality
 * is checked against any IQuad with the same four type arguments, mutable Quad included, and
 * compares each element in turn with object.Equals. The hash is the constant 0, so hash-based
 * collections tell instances apart by Equals alone.
 */
#region using


#endregion

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// </summary>
    /// <typeparam name="TFirst"></typeparam>
    /// <typeparam name="TSecond"></typeparam>
    /// <typeparam name="TThird"></typeparam>
    /// <typeparam name="TFourth"></typeparam>
    public sealed class ReadOnlyQuad<TFirst, TSecond, TThird, TFourth> : IQuad<TFirst, TSecond, TThird, TFourth>
    {
        #region properties

        /// <summary>
        /// </summary>
        public TFirst First { get; }

        /// <summary>
        /// </summary>
        public TSecond Second { get; }

        /// <summary>
        /// </summary>
        public TThird Third { get; }

        /// <summary>
        /// </summary>
        public TFourth Fourth { get; }

        #endregion

        #region ctors

        /// <summary>
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <param name="third"></param>
        /// <param name="fourth"></param>
        public ReadOnlyQuad(TFirst first, TSecond second, TThird third, TFourth fourth)
        {
            First = first;
            Second = second;
            Third = third;
            Fourth = fourth;
        }

        #endregion

        #region methods

        /// <summary>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Null and objects that do not implement this exact IQuad become null through the cast
            // and compare unequal.
            IQuad<TFirst, TSecond, TThird, TFourth> other = obj as IQuad<TFirst, TSecond, TThird, TFourth>;
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Elements are compared first to fourth, and the check stops at the first mismatch.
            // Two null elements at the same position count as equal.
            return Equals(First, other.First) && Equals(Second, other.Second) && Equals(Third, other.Third) && Equals(Fourth, other.Fourth);
        }

        /// <summary>
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Returning 0 for every instance keeps the hash consistent with element-wise Equals
            // whatever the element types do.
            return 0;
        }

        #endregion
    }
}
