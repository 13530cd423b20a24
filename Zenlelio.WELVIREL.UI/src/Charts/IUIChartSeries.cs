/*
 * Defines a chart series that raises collection-changed events, reports its id and validity, and
 * can be turned on request into a UIChartPointsData.
 */
using System;
using System.Collections.Specialized;
using Zenlelio.WELVIREL.UI.Charts.Enumerations;

namespace Zenlelio.WELVIREL.UI.Charts
{
    public interface IUIChartSeries : INotifyCollectionChanged
    {

        UIChartPointsData GetAsPointsData();

        bool IsValid
        {
            get;
        }

        Guid Id
        {
            get;
        }

    } // interface IUIChartSeries
} // namespace Zenlelio.WELVIREL.UI.Charts
