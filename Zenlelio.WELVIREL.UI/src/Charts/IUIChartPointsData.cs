/*
 * Gives writable list access to the same point data that the read-only view exposes, hiding each
 * read-only member with a settable or mutable one.
 */
using System.Collections.Generic;
using Zenlelio.WELVIREL.UI.Charts.Enumerations;

namespace Zenlelio.WELVIREL.UI.Charts
{
    public interface IUIChartPointsData : IUIChartPointsDataReadOnly
    {
        new IList<UIChartPoint> RawData { get; }

        new IList<int> ValidIndexes { get; }

        new bool ExpectValidIndexes { get; set; }

    } // interface IUIChartPointsData
} // namespace Zenlelio.WELVIREL.UI.Charts
