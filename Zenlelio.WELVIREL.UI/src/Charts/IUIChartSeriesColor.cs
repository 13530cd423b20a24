/*
 * Pairs a light and a dark color for one series, and implementations must support equality checks
 * with other series colors.
 */
using System;

namespace Zenlelio.WELVIREL.UI.Charts
{
    public interface IUIChartSeriesColor : IEquatable<IUIChartSeriesColor>
    {
        UIColorData Light
        {
            get;
        }

        UIColorData Dark
        {
            get;
        }

    } // interface IUIChartSeriesColor
} // namespace Zenlelio.WELVIREL.UI.Charts
