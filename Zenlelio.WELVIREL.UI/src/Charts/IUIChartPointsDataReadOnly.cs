/*
 * Exposes a point series for reading: whether it is valid, its id, its point type, the raw points,
 * a list of valid indexes, and its minimum, maximum and bounding box.
 */
using System;
using System.Collections.Generic;
using Zenlelio.WELVIREL.UI.Charts.Enumerations;

namespace Zenlelio.WELVIREL.UI.Charts
{
    public interface IUIChartPointsDataReadOnly
    {
        bool IsValid
        {
            get;
        }

        Guid Id
        {
            get;
        }

        EUIChartPointsType Type
        {
            get;
        }

        /// <summary>
        /// A read-only list of points; IUIChartPointsData hides this member with an IList of the
        /// same element type so writers can change it.
        /// </summary>
        IReadOnlyList<UIChartPoint> RawData
        {
            get;
        }

        IReadOnlyList<int> ValidIndexes
        {
            get;
        }

        bool ExpectValidIndexes
        {
            get;
        }

        UIChartPoint Minimum
        {
            get;
        }

        UIChartPoint Maximum
        {
            get;
        }

        UIChartRect BoundingBox
        {
            get;
        }

    } // interface IUIChartPointsDataReadOnly
} // namespace Zenlelio.WELVIREL.UI.Charts
