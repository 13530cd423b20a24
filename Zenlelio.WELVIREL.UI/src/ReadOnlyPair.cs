/*
 * Holds two values that are fixed at construction and exposed through get-only properties. It
 * equals any IPair with the same type arguments, the mutable Pair included, whose elements match
 * under object.Equals. Every instance hashes to 0.
 */
#region using


#endregion

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// </summary>
    /// <typeparam name="TFirst"></typeparam>
    /// <typeparam name="TSecond"></typeparam>
    public sealed class ReadOnlyPair<TFirst, TSecond> : IPair<TFirst, TSecond>
    {
        #region properties

        /// <summary>
        /// </summary>
        public TFirst First { get; }

        /// <summary>
        /// </summary>
        public TSecond Second { get; }

        #endregion

        #region ctors

        /// <summary>
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        public ReadOnlyPair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        #endregion

        #region methods

        /// <summary>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // A null argument, or an object that is not an IPair with the same type arguments,
            // makes the cast yield null, so the result is false.
            IPair<TFirst, TSecond> other = obj as IPair<TFirst, TSecond>;
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Static object.Equals treats two null elements as equal and otherwise defers to the
            // first element's Equals.
            return Equals(First, other.First) && Equals(Second, other.Second);
        }

        /// <summary>
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // A constant hash agrees with Equals for any element values, since equal pairs always
            // get equal hashes.
            return 0;
        }

        #endregion
    }
}
