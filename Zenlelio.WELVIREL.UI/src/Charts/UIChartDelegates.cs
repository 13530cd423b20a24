/*
 * Declares the callbacks the chart uses to filter axis items, to filter or interpolate point data,
 * and to supply tooltip content for a point.
 */
using System;

namespace Zenlelio.WELVIREL.UI.Charts
{

    public delegate IUIChartAxisDataItem UIChartAxisDataFilter(IUIChartAxisDataItem item);

    public delegate IUIChartPointsData UIChartFilter(IUIChartPointsData pointsData);

    public delegate IUIChartPointsData UIChartInterpolator(IUIChartPointsData pointsData);

    public delegate object UIChartItemTooltipModifier(Guid id, uint index, UIChartPoint pt, UIChartPoint displayPt);

} // namespace Zenlelio.WELVIREL.UI.Charts
