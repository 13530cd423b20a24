/*
 * Fallback when a window touches no monitor: none, primary or nearest.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal enum MonitorOptions : uint
    {
        MONITOR_DEFAULTTONULL = 0,
        MONITOR_DEFAULTTOPRIMARY = 1,
        MONITOR_DEFAULTTONEAREST = 2,
    }
}
