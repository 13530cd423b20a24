/*
 * Pairs a light and a dark color for a chart series and compares by value: two instances are equal
 * when both colors match, and the hash code combines the same two values.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.UI.Charts
{
    public sealed class UIChartSeriesColor : IUIChartSeriesColor
    {
        #region Constructors

        public UIChartSeriesColor(UIColorData light, UIColorData dark)
        {
            Light=light;
            Dark=dark;
        }

        #endregion
        #region Equality operators

        public static bool operator ==(UIChartSeriesColor c1, UIChartSeriesColor c2)
        {
            // The same reference, including two nulls, is equal; otherwise either side's Equals
            // decides.
            return (object)c1 == (object)c2 || c1?.Equals(c2) == true || c2?.Equals(c1) == true;
        }

        public static bool operator !=(UIChartSeriesColor c1, UIChartSeriesColor c2)
        {
            return !(c1 == c2);
        }

        #endregion
        #region IEquatable Members

        public bool Equals([AllowNull] IUIChartSeriesColor other)
        {
            return other != null && Light.Equals(other.Light) && Dark.Equals(other.Dark);
        }

        #endregion
        #region Base overrides

        [ExcludeFromCodeCoverage]
        public override bool Equals(object obj)
        {
            // Accepts any IUIChartSeriesColor implementation, not only this class.
            return obj != null && obj is IUIChartSeriesColor other && Equals(other);
        }

        [ExcludeFromCodeCoverage]
        public override int GetHashCode()
        {
            return ClassHelpers.GetHashCode(Light, Dark);
        }

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            // Formats as "[light|dark]" using each color's ToString.
            return string.Format("[{0}|{1}]", Light, Dark);
        }

        #endregion
        #region Public properties

        public UIColorData Light { get; }
        public UIColorData Dark { get; }

        #endregion
    }
}
