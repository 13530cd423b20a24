#region using


#endregion

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// </summary>
    public static class Pair
    {
        #region methods

        /// <summary>
        /// </summary>
        /// <typeparam name="TFirst"></typeparam>
        /// <typeparam name="TSecond"></typeparam>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        public static Pair<TFirst, TSecond> Create<TFirst, TSecond>(TFirst first, TSecond second)
        {
            // Returns the editable pair. Use CreateReadOnly for one whose values cannot be
            // reassigned.
            return new Pair<TFirst, TSecond>(first, second);
        }

        /// <summary>
        /// </summary>
        /// <typeparam name="TFirst"></typeparam>
        /// <typeparam name="TSecond"></typeparam>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        public static ReadOnlyPair<TFirst, TSecond> CreateReadOnly<TFirst, TSecond>(TFirst first, TSecond second)
        {
            return new ReadOnlyPair<TFirst, TSecond>(first, second);
        }

        #endregion
    }

    /// <summary>
    /// </summary>
    /// <typeparam name="TFirst"></typeparam>
    /// <typeparam name="TSecond"></typeparam>
    public sealed class Pair<TFirst, TSecond> : IPair<TFirst, TSecond>
    {
        #region properties

        /// <summary>
        /// </summary>
        public TFirst First { get; set; }

        /// <summary>
        /// </summary>
        public TSecond Second { get; set; }

        #endregion

        #region ctors

        /// <summary>
        /// </summary>
        public Pair() : this(default(TFirst), default(TSecond))
        {
        }

        /// <summary>
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        public Pair(TFirst first, TSecond second)
        {
            // The parameterless constructor lands here with default values. Example:
            // Pair<int,string>() holds 0 and null.
            First = first;
            Second = second;
        }

        #endregion

        #region methods

        /// <summary>
        /// </summary>
        /// <returns></returns>
        public IPair<TFirst, TSecond> AsReadOnly()
        {
            // Makes a snapshot. Later changes to First or Second do not reach the returned pair,
            // though referenced objects are still shared.
            return new ReadOnlyPair<TFirst, TSecond>(First, Second);
        }

        /// <summary>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Any IPair with the same type arguments can compare equal, so an editable and a
            // read-only pair with equal values are equal.
            IPair<TFirst, TSecond> other = obj as IPair<TFirst, TSecond>;
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Uses static object.Equals, so two null members count as equal.
            return Equals(First, other.First) && Equals(Second, other.Second);
        }

        /// <summary>
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // A constant hash keeps hashing consistent with Equals across editable and read-only
            // forms and across later changes to the values, at the price of every instance landing
            // in one hash bucket.
            return 0;
        }

        #endregion
    }
}
