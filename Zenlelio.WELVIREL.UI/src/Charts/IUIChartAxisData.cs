/*
 * Describes one chart axis to the code that draws it: its id, the ids of the data it covers, its
 * value range and labelled items, an item filter, an optional precision and a scaling type. It
 * also carries a primary flag and raises property changes. ChartDataUpdated is the hook for
 * telling the axis that the chart data behind it has changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Zenlelio.WELVIREL.UI.Charts.Enumerations;

namespace Zenlelio.WELVIREL.UI.Charts
{
    public interface IUIChartAxisData : IUIHideableItem, INotifyPropertyChanged
    {
        void ChartDataUpdated();

        Guid Id { get; }
        IEnumerable<Guid> DataIds { get; }
        UIChartMinMax MinMax { get; }
        IEnumerable<IUIChartAxisDataItem> Items { get; }

        float DynamicItemsFrequency { get; }

        UIChartAxisDataFilter Filter { get; }

        byte? Precision { get; }

        /// <summary>
        /// The only settable member here, so the visible range can be moved from outside while
        /// MinMax stays read-only.
        /// </summary>
        UIChartMinMax ViewPort { get; set; }

        EUIChartAxisDataType Type { get; }

        bool IsPrimary { get; }

    } // interface IUIChartAxisData
} // namespace Zenlelio.WELVIREL.UI.Charts
