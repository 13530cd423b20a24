#region using


#endregion

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// </summary>
    public static class Quad
    {
        #region methods

        /// <summary>
        /// </summary>
        /// <typeparam name="TFirst"></typeparam>
        /// <typeparam name="TSecond"></typeparam>
        /// <typeparam name="TThird"></typeparam>
        /// <typeparam name="TFourth"></typeparam>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <param name="third"></param>
        /// <param name="fourth"></param>
        /// <returns></returns>
        public static Quad<TFirst, TSecond, TThird, TFourth> Create<TFirst, TSecond, TThird, TFourth>(TFirst first, TSecond second, TThird third, TFourth fourth)
        {
            // Returns the editable quad. Use CreateReadOnly for one whose values cannot be
            // reassigned.
            return new Quad<TFirst, TSecond, TThird, TFourth>(first, second, third, fourth);
        }

        /// <summary>
        /// </summary>
        /// <typeparam name="TFirst"></typeparam>
        /// <typeparam name="TSecond"></typeparam>
        /// <typeparam name="TThird"></typeparam>
        /// <typeparam name="TFourth"></typeparam>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <param name="third"></param>
        /// <param name="fourth"></param>
        /// <returns></returns>
        public static ReadOnlyQuad<TFirst, TSecond, TThird, TFourth> CreateReadOnly<TFirst, TSecond, TThird, TFourth>(TFirst first, TSecond second, TThird third, TFourth fourth)
        {
            return new ReadOnlyQuad<TFirst, TSecond, TThird, TFourth>(first, second, third, fourth);
        }

        #endregion
    }

    /// <summary>
    /// </summary>
    /// <typeparam name="TFirst"></typeparam>
    /// <typeparam name="TSecond"></typeparam>
    /// <typeparam name="TThird"></typeparam>
    /// <typeparam name="TFourth"></typeparam>
    public sealed class Quad<TFirst, TSecond, TThird, TFourth> : IQuad<TFirst, TSecond, TThird, TFourth>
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

        /// <summary>
        /// </summary>
        public TFourth Fourth { get; set; }

        #endregion

        #region ctors

        /// <summary>
        /// </summary>
        public Quad() : this(default(TFirst), default(TSecond), default(TThird), default(TFourth))
        {
        }

        /// <summary>
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <param name="third"></param>
        /// <param name="fourth"></param>
        public Quad(TFirst first, TSecond second, TThird third, TFourth fourth)
        {
            // The parameterless constructor lands here with all four members at their defaults.
            First = first;
            Second = second;
            Third = third;
            Fourth = fourth;
        }

        #endregion

        #region methods

        /// <summary>
        /// </summary>
        /// <returns></returns>
        public IQuad<TFirst, TSecond, TThird, TFourth> AsReadOnly()
        {
            // The snapshot copies the four current values. Later changes to this quad do not reach
            // it.
            return new ReadOnlyQuad<TFirst, TSecond, TThird, TFourth>(First, Second, Third, Fourth);
        }

        /// <summary>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Any IQuad with the same four type arguments can compare equal, including a
            // ReadOnlyQuad.
            IQuad<TFirst, TSecond, TThird, TFourth> other = obj as IQuad<TFirst, TSecond, TThird, TFourth>;
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Members are compared in order with static object.Equals. Nulls match nulls, and the
            // first mismatch ends the check.
            return Equals(First, other.First) && Equals(Second, other.Second) && Equals(Third, other.Third) && Equals(Fourth, other.Fourth);
        }

        /// <summary>
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Constant on purpose. The members can change after the quad is added to a hashed set,
            // and Equals matches other IQuad types, so no value-based hash would stay valid.
            return 0;
        }

        #endregion
    }
}
