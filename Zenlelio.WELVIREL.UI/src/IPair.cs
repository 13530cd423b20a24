/*
 * A read-only pair of values, covariant in both type parameters.
 */
namespace Zenlelio.WELVIREL.UI
{
    public interface IPair<out TFirst, out TSecond>
    {
        TFirst First { get; }
        TSecond Second { get; }
    }
}
