using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Converts the shared size grid from the UIWindow title bar header into a centered column position.
    /// As a secondary function if the column is overlapping controls it will push itself to the middle as to resolve collisions.
    /// </summary>
    internal class UIWindowTitlePositionConverter : MarkupExtension
    {
        /// <summary>
        /// One converter instance is shared by every XAML use, since ProvideValue hands back the
        /// same cached object. It keeps no per-call state.
        /// </summary>
        private static Converter _Converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _Converter ?? (_Converter = new Converter());
        }

        /// <summary>
        /// Required since UIWindowTitlePositionConverter inherits from <see cref="MarkupExtension"/>.
        /// If not here this constructor will be made automatically since it's a derived class.
        /// </summary>
        public UIWindowTitlePositionConverter()
        {
        }

        internal class Converter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // At least six bound values are needed. Any unset or null value skips the update
                // rather than throwing on the casts below.
                if (values == null || values.Length < 6 || values.Any(v => v == DependencyProperty.UnsetValue || v == null))
                {
                    return Binding.DoNothing;
                }

                var gridActualWidth = (double)values[1];
                var titleActualWidth = (double)values[2];
                var minimalContentWidth = (double)values[3];
                var columnIndex = (int)values[4];
                var columnWidth = (double)values[5];

                // center it by the middle
                var baseMargin = Math.Round((gridActualWidth / 2) - (minimalContentWidth / 2), MidpointRounding.AwayFromZero);
                // This rounds the base margin up to an even number. For example, grid 301 and
                // content 100 give 100.5, which rounds to 101 and then becomes 102. A negative odd
                // value moves toward zero.
                baseMargin += baseMargin % 2;

                var columnLeftSpace = 0d;
                var columnRightSpace = 0d;

                if (values[0] is Grid grid)
                {
                    // The index is clamped so the left sum never reads past the defined columns.
                    var minColumnIndex = Math.Min(columnIndex, grid.ColumnDefinitions.Count);

                    // calculate the amount of collisions
                    for (var i = 0; i < minColumnIndex; ++i)
                    {
                        columnLeftSpace += grid.ColumnDefinitions[i].ActualWidth;
                    }

                    // Right space adds up every column after the title column. When columnIndex is
                    // at or past the end, nothing is added.
                    for (var i = columnIndex + 1; i < grid.ColumnDefinitions.Count; ++i)
                    {
                        columnRightSpace += grid.ColumnDefinitions[i].ActualWidth;
                    }
                }

                // This Math logic was kinda confusing - 
                // take note this left/right is from the center point looking like this:
                // [ _____L|R_____ ] [ _____L|R_____ ] 
                // the left corresponds to the left of the active content and right corresponds to the right of the active content. therefore they are swapped
                // Example: if [columnLeftSpace + minimalContentWidth + rightInset] is bigger than the middle the margin (left) will consume the necessary space to ensure title text centering.
                var marginLeft = Math.Max(columnWidth, columnLeftSpace + minimalContentWidth - (gridActualWidth - columnRightSpace));
                // marginRight is applied as the left side of the Thickness below, because the
                // sides are swapped.
                var marginRight = Math.Max(columnWidth, baseMargin - columnLeftSpace);
                // Any overflow of the combined margins and content beyond the title width is taken
                // off this margin, but the margin never goes below columnWidth.
                marginRight = Math.Max(columnWidth, marginRight - Math.Max(0, marginRight + minimalContentWidth + marginLeft - titleActualWidth));

                // avoid any errors which would cause the text to display and center itself incorrectly.
                marginRight = Math.Min(titleActualWidth / 2, marginRight);
                // Each margin is capped at half the title width, so the two together can never
                // exceed the title width.
                marginLeft = Math.Min(titleActualWidth / 2, marginLeft);

                // The arguments are (left, top, right, bottom). This is why marginRight sits on
                // the left.
                return new Thickness(marginRight, 0, marginLeft, 0);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
