/*
 * Chooses a tick spacing for an axis. From a pixel-per-unit density it picks a value step of 1, 2
 * or 5 times a power of ten, together with the pixel width that step takes up. The first
 * CalculateSettings derives the density as available space over value range and works with a
 * single unit of scale 1. The second scores every given unit description, with the maximum width
 * fixed at twice the minimum, and keeps the best fitting one. Both paths end in an
 * ItemDistanceSettings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal static class ItemDistanceCalculator
    {
        /// <summary>
        /// Candidate for one unit: Value is the step in that unit's values, WidthOrDistance its
        /// pixel width, and Step the divisor 1, 2 or 5.
        /// </summary>
        private class NormalizedItem
        {
            public NormalizedItem(double value, int step, double indicatorWidth, IUIUnitDescription unitDescription)
            {
                Value = value;
                UnitDescription = unitDescription;
                WidthOrDistance = indicatorWidth;
                Step = step;
            }

            public double Value { get; }

            public int Step { get; }

            public double WidthOrDistance { get; }

            public IUIUnitDescription UnitDescription { get; }
        }

        public static ItemDistanceSettings CalculateSettings(double availableSpace, double valueRange,
            double minItemDistance, double maxItemDistance)
        {
            // A zero minimum distance, NaN, infinity or a non-positive space, range or maximum
            // yields Empty.
            if (IsValueInvalid(availableSpace) || IsValueInvalid(minItemDistance, true) || minItemDistance == 0
                                               || IsValueInvalid(maxItemDistance)
                                               || IsValueInvalid(valueRange) || maxItemDistance < minItemDistance)
            {
                return ItemDistanceSettings.Empty;
            }

            var defaultPixelPerUnit = availableSpace / valueRange;
            // With 500 px, range 100, minimum 20 and maximum 50, the density is 5, and the result
            // is a step of 5 units drawn 25 px apart with Step 2 (traced in NormalizeValues).
            var normalizedItem = CalculateNormalizedItem(defaultPixelPerUnit, minItemDistance, maxItemDistance,
                new UIUnitDescription(1, string.Empty));
            return new ItemDistanceSettings(normalizedItem.WidthOrDistance, normalizedItem.Value,
                normalizedItem.UnitDescription.UnitLabel, normalizedItem.Step);
        }

        public static ItemDistanceSettings CalculateSettings(double pixelPerUnit, double minIndicatorWidth,
            IEnumerable<IUIUnitDescription> unitDescriptions)
        {
            // Unlike the first overload, this one checks the density and the minimum width before
            // anything else, and returns Empty when either is zero, negative, NaN or infinite.
            if (double.IsNaN(pixelPerUnit) || double.IsInfinity(pixelPerUnit) || pixelPerUnit <= double.Epsilon
                                           || double.IsNaN(minIndicatorWidth) || double.IsInfinity(minIndicatorWidth)
                                           || minIndicatorWidth <= double.Epsilon)
            {
                return ItemDistanceSettings.Empty;
            }

            // A null list throws here; an empty one passes on and throws in GetMostFittingItem.
            if (unitDescriptions == null)
            {
                throw new InvalidOperationException(
                    "You have to define at least one unit description to execute the calculation.");
            }

            var normalizedItems =
                CreateNormalizedItems(pixelPerUnit, minIndicatorWidth, minIndicatorWidth * 2, unitDescriptions);
            var mostFittingItem = GetMostFittingItem(normalizedItems);
            return new ItemDistanceSettings(mostFittingItem.WidthOrDistance, mostFittingItem.Value,
                mostFittingItem.UnitDescription.UnitLabel, mostFittingItem.Step);
        }

        private static IList<NormalizedItem> CreateNormalizedItems(double pixelPerUnit, double minIndicatorWidth,
            double maxIndicatorWidth,
            IEnumerable<IUIUnitDescription> units)
        {
            var normalizedValues = new List<NormalizedItem>();
            foreach (var unit in units)
            {
                var normalizedItem = CalculateNormalizedItem(pixelPerUnit, minIndicatorWidth, maxIndicatorWidth, unit);
                normalizedValues.Add(normalizedItem);
            }

            return normalizedValues;
        }

        /// <summary>
        /// Finds the power of ten of how many minimum-width indicators fit into one scaled unit.
        /// The count is formatted in "e15" notation and the exponent after the "e" is parsed, so
        /// 0.25 becomes 2.500000000000000e-001, giving exponent -1 and base value 0.1. An infinite
        /// scaled density is first clamped to double.MaxValue.
        /// </summary>
        private static NormalizedItem CalculateNormalizedItem(double pixelPerUnit, double minIndicatorWidth,
            double maxIndicatorWidth,
            IUIUnitDescription unit)
        {
            // Calc the passed unit
            var factoredPixelPerUnit = pixelPerUnit * unit.ScaleFactor;
            factoredPixelPerUnit = double.IsInfinity(factoredPixelPerUnit)
                ? double.MaxValue
                : factoredPixelPerUnit;
            var possibleIndicatorCount = (double)((decimal)factoredPixelPerUnit / (decimal)minIndicatorWidth);
            var unitBaseValue = possibleIndicatorCount.ToString("e15");
            var unitBaseValueExponent =
                unitBaseValue.Substring(unitBaseValue.IndexOf("e", StringComparison.Ordinal) + 1);
            var unitBasseValueExponentInt = int.Parse(unitBaseValueExponent);
            var unitBaseValueExponentPow = Math.Pow(10, unitBasseValueExponentInt);

            // Normalize potential indicator values
            var normalizedItem = NormalizeValues(minIndicatorWidth, maxIndicatorWidth, possibleIndicatorCount,
                unitBaseValueExponentPow, unit);
            return normalizedItem;
        }

        /// <summary>
        /// For a positive count, test is the pixel width of 1/baseValue units and lies in [min,
        /// 10*min); tt and tr are the widths of a half and a fifth of that span. The fifth is tried
        /// first, then the whole span; otherwise the half is returned unchecked. Example: count
        /// 0.25, base 0.1, min 20, max 50 gives test 50 and tr 10; tr is below 20 and test is not
        /// below 50, so the result is value 5, Step 2, width 25.
        /// </summary>
        private static NormalizedItem NormalizeValues(double minIndicatorWidth, double maxIndicatorWidth,
            double possibleIndicatorCount, double baseValue, IUIUnitDescription unit)
        {
            var test = possibleIndicatorCount / baseValue * minIndicatorWidth;
            var tt = test / 2;
            var tr = test / 5;

            if (tr >= minIndicatorWidth && tr < maxIndicatorWidth)
            {
                var step = 5;
                var indicatorValue = 1 / baseValue / step;
                return new NormalizedItem(indicatorValue, step, tr, unit);
            }

            if (test >= minIndicatorWidth && test < maxIndicatorWidth)
            {
                var indicatorValue = 1 / baseValue;
                return new NormalizedItem(indicatorValue, 1, test, unit);
            }

            var step2 = 2;
            var indicatorValue2 = 1 / baseValue / step2;
            return new NormalizedItem(indicatorValue2, step2, tt, unit);
        }

        /// <summary>
        /// Sorts candidates ascending by Value and takes the smallest step of at least 1. If none
        /// reaches 1, the largest is taken, and an empty list throws. For values 0.2, 5 and 50 it
        /// picks 5.
        /// </summary>
        private static NormalizedItem GetMostFittingItem(IEnumerable<NormalizedItem> unitDescriptions)
        {
            var sortedList = new List<NormalizedItem>(unitDescriptions ?? Array.Empty<NormalizedItem>());
            sortedList.Sort((u1, u2) => { return u1.Value > u2.Value ? 1 : u1.Value < u2.Value ? -1 : 0; });
            NormalizedItem mostFittingItem = null;
            foreach (var item in sortedList)
            {
                if (item.Value >= 1)
                {
                    mostFittingItem = item;
                    break;
                }
            }

            if (mostFittingItem == null)
            {
                mostFittingItem = sortedList.LastOrDefault();
                if (mostFittingItem == null)
                {
                    throw new InvalidOperationException(
                        "You have to define at least one unit description to execute the calculation.");
                }
            }

            return mostFittingItem;
        }

        /// <summary>
        /// With ignoreZeroValue true, zero and negatives pass and only NaN and infinity are
        /// rejected.
        /// </summary>
        private static bool IsValueInvalid(double value, bool ignoreZeroValue = false)
        {
            return double.IsNaN(value) || double.IsInfinity(value) || (!ignoreZeroValue && value <= double.Epsilon);
        }
    }

    /// <summary>
    /// Width is the pixel distance between items, Unit the value step and Step the divisor, which
    /// is 0 for Empty.
    /// </summary>
    internal class ItemDistanceSettings
    {
        public ItemDistanceSettings(double width, double unit, string label, int step)
        {
            Width = width;
            Unit = unit;
            Label = label;
            Step = step;
        }

        /// <summary>
        /// The pattern is "0." padded with '#' to seven characters minus the digit count of the
        /// rounded Unit, so 5 gets "0.####" and 123.456 gets "0.##", giving 123.46; above 9999 the
        /// pattern is "0", and the ternary keeps Convert.ToInt32 away from such values. The "g2"
        /// form replaces the result when it exceeds six characters, or when Unit is above 99999 or
        /// below 0.001.
        /// </summary>
        public override string ToString()
        {
            var floatingVal = "0.";
            floatingVal = Unit > 9999
                ? "0"
                : (floatingVal).PadRight(7 - Convert.ToInt32(Unit).ToString().Length, '#');
            var valString = Unit.ToString(floatingVal, CultureInfo.CurrentCulture).Length > 6 || Unit > 99999
                            || Unit < 0.001
                ? Unit.ToString("g2", CultureInfo.CurrentCulture)
                : Unit.ToString(floatingVal, CultureInfo.CurrentCulture);

            return valString + " " + Label;
        }

        public double Width { get; }

        public double Unit { get; }

        public string Label { get; }

        public int Step { get; }

        /// <summary>
        /// Returned for invalid input; ItemDistanceSpreader detects it by reference comparison.
        /// </summary>
        public static readonly ItemDistanceSettings Empty = new ItemDistanceSettings(0, 0, string.Empty, 0);
    }
}
