#region using


#endregion

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// </summary>
    public static class Trio
    {
        #region methods

        /// <summary>
        /// </summary>
        /// <typeparam name="TFirst"></typeparam>
        /// <typeparam name="TSecond"></typeparam>
        /// <typeparam name="TThird"></typeparam>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <param name="third"></param>
        /// <returns></returns>
        public static Trio<TFirst, TSecond, TThird> Create<TFirst, TSecond, TThird>(TFirst first, TSecond second, TThird third)
        {
            // Returns the editable trio. Use CreateReadOnly for one whose values cannot be
            // reassigned.
            return new Trio<TFirst, TSecond, TThird>(first, second, third);
        }

        /// <summary>
        /// </summary>
        /// <typeparam name="TFirst"></typeparam>
        /// <typeparam name="TSecond"></typeparam>
        /// <typeparam name="TThird"></typeparam>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <param name="third"></param>
        /// <returns></returns>
        public static ReadOnlyTrio<TFirst, TSecond, TThird> CreateReadOnly<TFirst, TSecond, TThird>(TFirst first, TSecond second, TThird third)
        {
            return new ReadOnlyTrio<TFirst, TSecond, TThird>(first, second, third);
        }

        #endregion
    }

    /// <summary>
    /// </summary>
    /// <typeparam name="TFirst"></typeparam>
    /// <typeparam name="TSecond"></typeparam>
    /// <typeparam name="TThird"></typeparam>
    public sealed class Trio<TFirst, TSecond, TThird> : ITrio<TFirst, TSecond, TThird>
    {
        #region properties

        /// <summary>
        /// </summary>
        public TFirst First { get; set; }

        /// <summary>
        /// </summary>
        public TSecond Second { get; set; }

        /// <summary>
        /// </summary>
        public TThird Third { get; set; }

        #endregion

        #region ctors

        /// <summary>
        /// </summary>
        public Trio() : this(default(TFirst), default(TSecond), default(TThird))
        {
        }

        /// <summary>
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <param name="third"></param>
        public Trio(TFirst first, TSecond second, TThird third)
        {
            // The parameterless constructor lands here with all three members at their defaults.
            First = first;
            Second = second;
            Third = third;
        }

        #endregion

        #region methods

        /// <summary>
        /// </summary>
        /// <returns></returns>
        public ITrio<TFirst, TSecond, TThird> AsReadOnly()
        {
            // The snapshot copies the current values. Later assignments to this trio do not reach
            // it.
            return new ReadOnlyTrio<TFirst, TSecond, TThird>(First, Second, Third);
        }

        /// <summary>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Any ITrio with the same type arguments can compare equal, including a ReadOnlyTrio.
            ITrio<TFirst, TSecond, TThird> other = obj as ITrio<TFirst, TSecond, TThird>;
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Static object.Equals treats two nulls as equal and calls the member's own Equals
            // otherwise.
            return Equals(First, other.First) && Equals(Second, other.Second) && Equals(Third, other.Third);
        }

        /// <summary>
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Constant because the members can be reassigned after hashing and Equals spans both
            // trio forms.
            return 0;
        }

        #endregion
    }
}
