using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// This class provides logic to change the margin for any item of a ItemsControl using a MultiBinding.
    /// To use it, create a new IMultiValueConverter that uses this class logic.
    /// </summary>
    internal static class ItemToThicknessHelper
    {
        /// <summary>
        /// Let all the margin logic ready, the only part missing is the implementation of a IMultiValueConverter.Convert method.
        /// If the item have a higher index in relation to the other items in the ItemsControl, then it have a different margin to the one set in the other items.
        /// Particularly, it have the Left margin set. The only exception to this rule is the last item, with this one the margin is unchanged.
        /// </summary>
        /// <typeparam name="T">Required. The type of the items in the ItemsControl.</typeparam>
        /// <param name="settings">Required. The settings used to calculate the margin.</param>
        /// <param name="isOfTypeFunc">Required. Validates that a ItemsControl object is of the same type as the item.</param>
        /// <param name="isVisibleFunc">Required. Validates if a ItemsControl object is visible.</param>
        /// <returns>The margin required for the item.</returns>
        internal static Thickness ToThickness<T>(ItemToThicknessSettings<T> settings, Func<T, bool> isOfTypeFunc, Func<T, bool> isVisibleFunc) where T : class
        {
            // Security check.
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings), $"The {nameof(settings)} value must be a valid instance");
            }
            if (settings.Items == null)
            {
                throw new ArgumentNullException(nameof(settings.Items), $"The {nameof(settings)} value must be a valid instance of {nameof(ItemCollection)}");
            }

            // Gets the index of the item
            int originalItemIndex = settings.Items.IndexOf(settings.Item);
            if (originalItemIndex < 0)
            {
                return settings.DefaultThickness;
            }

            // Neighbours are looked up among the visible items only, so a hidden item never counts
            // as the one beside this item. With items A, B (hidden), C, the item C has A as its
            // left neighbour.
            IList<T> itemsVisible = GetVisibleItems(settings.Items, isVisibleFunc);
            int itemIndex = itemsVisible.IndexOf(settings.Item);
            if (itemIndex < 0)
            {
                return settings.DefaultThickness;
            }

            // The right side falls back to the default only when the item is not last, its next
            // neighbour is not of the same type, and the right predicate says no. In every other
            // case the right side takes the target value.
            double rightMargin = itemIndex != itemsVisible.Count - 1 && !isOfTypeFunc.Invoke(itemsVisible[itemIndex + 1]) && !settings.UseRightTargetThickness(itemsVisible, itemIndex) ? settings.DefaultThickness.Right : settings.TargetThickness.Right;
            // Mirror of the right-side rule. The first item, a left neighbour of the same type, or
            // a true left predicate all give the target left value.
            double leftMargin = itemIndex != 0 && !isOfTypeFunc.Invoke(itemsVisible[itemIndex - 1]) && !settings.UseLeftTargetThickness(itemsVisible, itemIndex) ? settings.DefaultThickness.Left : settings.TargetThickness.Left;

            // A single visible item takes the whole target thickness on all four sides.
            if (itemIndex == 0 && itemsVisible.Count == 1)
            {
                return settings.TargetThickness;
            }
            // Top and Bottom always come from TargetThickness. Only Left and Right switch between
            // the target and the default values.
            if (itemIndex == 0)
            {
                return new Thickness(settings.TargetThickness.Left, settings.TargetThickness.Top, rightMargin, settings.TargetThickness.Bottom);
            }
            if (itemIndex == itemsVisible.Count - 1)
            {
                return new Thickness(leftMargin, settings.TargetThickness.Top, settings.TargetThickness.Right, settings.TargetThickness.Bottom);
            }
            return new Thickness(leftMargin, settings.TargetThickness.Top, rightMargin, settings.TargetThickness.Bottom);
        }

        /// <summary>
        /// Retrieves from a collection only the items that are visible.
        /// </summary>
        /// <typeparam name="T">Required. The type of the elements to retrieve.</typeparam>
        /// <param name="collection">Required. The collection of items to filter.</param>
        /// <param name="isVisibleFunc">Required. Validates if a ItemsControl object is visible.</param>
        /// <returns>A collection containing the visible items.</returns>
        internal static IList<T> GetVisibleItems<T>(IList collection, Func<T, bool> isVisibleFunc) where T : class
        {
            var list = new List<T>();
            for (int i = 0; i < collection.Count; i++)
            {
                // An entry that is not a T reaches isVisibleFunc as null, so the visibility test
                // decides whether nulls are kept.
                var item = collection[i] as T;
                if (isVisibleFunc.Invoke(item))
                {
                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// Helper method that converts a string to a Thickness instance.
        /// </summary>
        /// <param name="thickness">Required. A string containing the data.</param>
        /// <returns>A new Thickness instance.</returns>
        internal static Thickness ToThickness(string thickness)
        {
            if (string.IsNullOrEmpty(thickness))
            {
                throw new ArgumentException("The thickness string cannot be empty or null.");
            }

            // Commas and spaces both separate the values, and empty entries are dropped. "1, 2, 3,
            // 4" therefore gives exactly four parts.
            var values = thickness.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Exactly four values are required. The one-value and two-value shorthands that XAML
            // accepts are rejected here.
            if (values.Length != 4)
            {
                throw new FormatException("The thickness string must be formatted as {d,d,d,d} or {d d d d}");
            }

            // The invariant culture keeps '.' as the decimal separator, so "1.5" parses the same
            // under any UI culture.
            double left = double.Parse(values[0], CultureInfo.InvariantCulture);
            double top = double.Parse(values[1], CultureInfo.InvariantCulture);
            double right = double.Parse(values[2], CultureInfo.InvariantCulture);
            double bottom = double.Parse(values[3], CultureInfo.InvariantCulture);

            return new Thickness(left, top, right, bottom);
        }
    }
}
