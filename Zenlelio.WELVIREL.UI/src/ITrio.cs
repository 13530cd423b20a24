/*
 * Extends IPair with a third covariant, read-only value, forming a triple.
 */
namespace Zenlelio.WELVIREL.UI
{
    public interface ITrio<out TFirst, out TSecond, out TThird> : IPair<TFirst, TSecond>
    {
        TThird Third { get; }
    }
}
