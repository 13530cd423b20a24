/*
 * Extends ITrio with a fourth covariant, read-only value, forming a quadruple.
 */
namespace Zenlelio.WELVIREL.UI
{
    public interface IQuad<out TFirst, out TSecond, out TThird, out TFourth> : ITrio<TFirst, TSecond, TThird>
    {
        TFourth Fourth { get; }
    }
}
