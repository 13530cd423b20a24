/*
 * Keeps three values fixed after construction, with get-only properties. Equality accepts any
 * ITrio with the same type arguments, mutable Trio included, and matches the elements one by one
 * with object.Equals. All instances hash to 0.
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
    public sealed class ReadOnlyTrio<TFirst, TSecond, TThird> : ITrio<TFirst, TSecond, TThird>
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

        #endregion

        #region ctors

        /// <summary>
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <param name="third"></param>
        public ReadOnlyTrio(TFirst first, TSecond second, TThird third)
        {
            First = first;
            Second = second;
            Third = third;
        }

        #endregion

        #region methods

        /// <summary>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // The cast gives null for a null argument or for any object that is not this ITrio,
            // and such objects are never equal.
            ITrio<TFirst, TSecond, TThird> other = obj as ITrio<TFirst, TSecond, TThird>;
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Static object.Equals makes two null elements equal and otherwise calls the first
            // element's Equals, comparing from the first element to the third.
            return Equals(First, other.First) && Equals(Second, other.Second) && Equals(Third, other.Third);
        }

        /// <summary>
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // A fixed hash of 0 can never disagree with Equals, so equal trios always share a
            // hash.
            return 0;
        }

        #endregion
    }
}
