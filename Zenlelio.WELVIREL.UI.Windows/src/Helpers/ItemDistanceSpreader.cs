/*
 * Lays out axis items as value and pixel-offset pairs. GenerateItems takes a step value and width
 * from ItemDistanceCalculator and walks across the space, aligning to zero when the range crosses
 * it. GenerateLogarithmicItems places one item per power of ten on a scale from UIChartLogarithm
 * and skips items that would sit closer than the minimum distance. Invalid input yields an empty
 * list.
 */
using System;
using System.Collections.Generic;
using Zenlelio.WELVIREL.UI.Charts;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal static class ItemDistanceSpreader
    {
        /// <summary>
        /// Values at or below this constant count as non-positive, a coarser cutoff than the
        /// double.Epsilon used in ItemDistanceCalculator.
        /// </summary>
        private const double MachineEpsilon = 2.220446049250313e-16;

        public class ItemDescriptor
        {
            public ItemDescriptor(double value, double offset)
            {
                Value = value;
                Offset = offset;
            }

            public double Value { get; }

            public double Offset { get; }
        }

        public static IList<ItemDescriptor> GenerateItems(double availableSpace, double minValue, double maxValue,
            double minItemDistance, double maxItemDistance, bool ignoreZeroAsValue = false)
        {
            var valueDif = Math.Abs(maxValue - minValue);
            var itemDistanceSettings = ItemDistanceCalculator.CalculateSettings(availableSpace, valueDif,
                minItemDistance, maxItemDistance);

            // Rejects NaN, infinity, non-positive sizes and reversed ranges or distances; minimum
            // and maximum values may still be zero or negative.
            if (itemDistanceSettings == ItemDistanceSettings.Empty || IsValueInvalid(itemDistanceSettings.Width)
                                                                   || IsValueInvalid(itemDistanceSettings.Unit)
                                                                   || IsValueInvalid(minItemDistance)
                                                                   || IsValueInvalid(maxItemDistance)
                                                                   || IsValueInvalid(availableSpace)
                                                                   || IsValueInvalid(minValue, true)
                                                                   || IsValueInvalid(maxValue, true) ||
                                                                   maxValue < minValue
                                                                   || maxItemDistance < minItemDistance)
            {
                return new List<ItemDescriptor>();
            }

            var startValue = minValue;
            var startOffset = 0d;
            // When zero lies strictly inside the range, the first item moves to the first step
            // multiple at or above minValue so that zero gets an item. For min -7, step 5 and
            // width 25, count is 1 and the start is -5 at offset 10, followed by 0 at 35.
            if (!ignoreZeroAsValue && minValue < 0 && maxValue > 0)
            {
                var countToZero = (int)(Math.Abs(minValue / itemDistanceSettings.Unit));
                startValue = -itemDistanceSettings.Unit * countToZero;
                startOffset = Math.Abs(minValue - startValue) / itemDistanceSettings.Unit *
                              itemDistanceSettings.Width;
            }

            var items = new List<ItemDescriptor>();
            var offset = startOffset;
            // An item exactly at the end of the space is kept, and values are not capped at
            // maxValue.
            while (availableSpace - offset >= -(1e-6))
            {
                items.Add(new ItemDescriptor(startValue, offset));
                startValue += itemDistanceSettings.Unit;
                offset += itemDistanceSettings.Width;
            }

            return items;
        }

        public static IList<ItemDescriptor> GenerateLogarithmicItems(double availableSpace, UIChartMinMax minMax,
            double minItemDistance)
        {
            // Maps log10 of a value linearly into the space relative to the scale's Min and Range,
            // rounded to two decimals.
            double CalculateOffset(double logValue, double min, double minMaxDelta, double space)
            {
                return Math.Round((Math.Log10(logValue) - min) * space / minMaxDelta, 2, MidpointRounding.AwayFromZero);
            }

            if (IsValueInvalid(minItemDistance) || IsValueInvalid(availableSpace) || IsValueInvalid(minMax.Min, true)
                                                || IsValueInvalid(minMax.Max, true) || minMax.Max < minMax.Min)
            {
                return new List<ItemDescriptor>();
            }

            var logarithmicMinMax = UIChartLogarithm.LogarithmicScale(minMax);

            // Values are snapped to the decade at or inside the minimum: the ceiling of the
            // exponent is used for negative and positive exponents alike.
            var startExponent = Math.Ceiling((double)logarithmicMinMax.Min);
            var itemDescriptors = new List<ItemDescriptor>();
            var logValue = Math.Pow(10, startExponent);
            // Starting one minimum distance before zero lets the first item pass whenever its
            // offset is non-negative.
            var previousOffset = -minItemDistance;
            var currentOffset =
                CalculateOffset(logValue, logarithmicMinMax.Min, logarithmicMinMax.Range, availableSpace);
            // If the first power of ten falls outside the original Min..Max, no items are
            // produced.
            while (DoubleFloatHelpers.Compare(currentOffset, availableSpace) <= 0
                   && DoubleFloatHelpers.Compare(logValue, minMax.Min) >= 0 &&
                   DoubleFloatHelpers.Compare(logValue, minMax.Max) <= 0)
            {
                var distanceToPreviousItem = currentOffset - previousOffset;
                // A decade too close to the last kept item is skipped, but the exponent still
                // advances. With offsets 0, 100, 200, 300 and minimum 150, only 0 and 200 are
                // kept.
                if (DoubleFloatHelpers.Compare(distanceToPreviousItem, minItemDistance) >= 0)
                {
                    itemDescriptors.Add(new ItemDescriptor(logValue, currentOffset));
                    previousOffset = currentOffset;
                }

                startExponent++;
                logValue = Math.Pow(10, startExponent);
                currentOffset = CalculateOffset(logValue, logarithmicMinMax.Min, logarithmicMinMax.Range, availableSpace);
            }

            return itemDescriptors;
        }

        private static bool IsValueInvalid(double value, bool ignoreZeroValue = false)
        {
            return double.IsNaN(value) || double.IsInfinity(value) || (!ignoreZeroValue && value <= MachineEpsilon);
        }
    }
}
