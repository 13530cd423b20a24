/*
 * Converts between a color scale given as an ordered list of range items and a horizontal linear
 * gradient brush, finds which item and which interpolated color belong to a numeric value, and
 * builds a cached set of built-in scale templates. Items run from the top of the scale downward: a
 * positive infinite item first, finite bands next, and a negative infinite item last.
 * ConvertItemsToBrushData and ConvertBrushDataToItems undo each other for well-formed lists,
 * reversing the order and swapping start and end colors in each direction. GetColorData relies on
 * GetItem to validate its input and choose the band, then interpolates inside that band.
 */
namespace Zenlelio.WELVIREL.UI {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Zenlelio.WELVIREL.UI.Properties;

    public static class UIColorScaleHelpers {
        /// <summary>
        /// Width on the 0..1 gradient axis given to each of the two infinite items; 2 × 0.05 plus
        /// the 0.9 shared by the finite items fills the axis.
        /// </summary>
        public const double InfinityBlockOffset = 0.05;

        /// <summary>
        /// Built-in templates, each created on first access by its property and cached here; a null
        /// result from CreateTemplate leaves the field null, so the getter would try again on the
        /// next read.
        /// </summary>
        private static IUIColorScaleTemplate _RgbTemplate;
        private static IUIColorScaleTemplate _RainbowStepsTemplate;
        private static IUIColorScaleTemplate _RainbowGradientTemplate;
        private static IUIColorScaleTemplate _PastelTemplate;
        private static IUIColorScaleTemplate _TrafficLightTemplate;
        /// <summary>
        /// Cached array returned by DefaultTemplates, in the order RGB, rainbow steps, rainbow
        /// gradient, pastel, traffic light.
        /// </summary>
        private static IUIColorScaleTemplate[] _DefaultTemplates;

        #region colorscale colors

        /// <summary>
        /// Hex color strings passed to UIColorData by the built-in templates below.
        /// </summary>
        private const string _c01 = "#FFFFFFFF";
        private const string _c25 = "#FF162A99";
        private const string _c26 = "#FFBF2235";
        private const string _c27 = "#FFFF0000";
        private const string _c43 = "#FFa7deff";
        private const string _c45 = "#FF1C82B5";
        private const string _c55 = "#FFFFE333";
        private const string _c59 = "#FFFF7B4D";
        private const string _cad_green_01 = "#FF00B92E";
        private const string _cad_blue_02 = "#FF00FFFF";

        #endregion

        /// <summary>
        /// Returns null instead of a template when ConvertItemsToBrushData rejects the items, so
        /// callers must check the result.
        /// </summary>
        public static IUIColorScaleTemplate CreateTemplate(
            string name,
            IEnumerable<IUIColorScaleExItem> items,
            bool canRename = true,
            bool canDelete = true,
            UIBrushData baseBrush = null) {
            var brush = ConvertItemsToBrushData(items);

            return brush != null ? new UIColorScaleTemplateViewModel {
                Name = name,
                Brush = brush,
                CanRename = canRename,
                CanDelete = canDelete,
                BaseBrush = baseBrush
            } : null;
        }

        public static UIGradientBrushData ConvertItemsToBrushData(IEnumerable<IUIColorScaleExItem> items) {
            // Puts the top-down list into left-to-right order, so the negative infinite item comes
            // first on the gradient, and swaps each item's colors so the color meant for a band's
            // upper edge lands at its right end.
            var it = items != null
                ? items
                    .Reverse()           // from right to left
                    .Select(item => new UIColorScaleExItemViewModel(item.Range, item.EndColor, item.StartColor) {SecondaryTicksFrequency = item.SecondaryTicksFrequency}) // switch start/stop
                    .ToArray()           // transfer to list
                : null;

            // A usable scale needs at least three items, exactly two of them with an infinite
            // range; anything else yields null.
            if (it == null ||
                it.Length < 3 ||
                it.Count(item => double.IsInfinity(item.Range)) != 2) {
                return null;
            }

            // Scale factor that maps the sum of finite ranges onto just under 0.9 of the axis;
            // finite ranges 0.25, 0.5 and 0.25 sum to 1.0 and give a factor of about 0.9.
            var mulrng = 0.8999999999999999 / it.Aggregate(0.0, (acc, item) => double.IsInfinity(item.Range) ? acc : acc + item.Range); // offset on 0..0.90 without infinity values
            var offset = 0.0;

            // Each kept item emits a start stop at the running offset and an end stop after
            // advancing it, so bands sit side by side without gaps; items whose range is NaN or
            // below double.Epsilon (zero or negative) emit nothing and vanish from the brush.
            // ToArray advances the captured offset in sequence. For the RGB template the bands run
            // 0–0.05, 0.05–0.275, 0.275–0.725, 0.725–0.95 and 0.95–1.0, which makes ten stops.
            var pairs =
                it.Select(item =>
                          double.IsInfinity(item.Range) || 
                          !double.IsNaN(item.Range) && !(item.Range < double.Epsilon)
                              ? new[] {
                                  new UIGradientStopData(item.StartColor, offset),
                                  new UIGradientStopData(item.EndColor, offset += (double.IsInfinity(item.Range) ? InfinityBlockOffset : mulrng * item.Range))
                              }
                              : Enumerable.Empty<UIGradientStopData>())
                    .SelectMany(stops => stops)
                    .ToArray();

            if (pairs.Length <= 2) {
                return null;
            }

            // The gradient runs horizontally from x 0 to x 1, so stop offsets equal positions
            // across the bar.
            return new UILinearGradientBrushData(
                pairs, new UIPointData(0.0, 0.0), new UIPointData(1.0, 0.0), 1.0
            );
        }

        /// <summary>
        /// Reverses ConvertItemsToBrushData by reading consecutive stop pairs. The first pair
        /// becomes the negative infinite item and the last pair the positive infinite one, and the
        /// middle pairs' widths are rescaled so that together they add up to range. Returns null
        /// for a null brush or for fewer than six or an odd number of stops. itemCreator defaults
        /// to building UIColorScaleExItemViewModel instances.
        /// </summary>
        public static IUIColorScaleExItem[] ConvertBrushDataToItems(
            UIGradientBrushData brush,
            double range = 1.0,
            Func<double, UIColorData, UIColorData, IUIColorScaleExItem> itemCreator = null) {
            // Reuses the stop collection when it already is a list; otherwise copies it to an
            // array for indexed access.
            var it = brush?.GradientStops as IList<UIGradientStopData> ?? brush?.GradientStops?.ToArray();

            if (it == null ||
                it.Count < 6 || it.Count % 2 != 0) {
                return null;
            }

            itemCreator = itemCreator ?? ((r, start, stop) => new UIColorScaleExItemViewModel(r, start, stop));

            // Groups stops two by two by index: stops 0 and 1 form pair 0, stops 2 and 3 form pair
            // 1, and so on.
            var pairs = it.Select((value, index) => new {index, value}).GroupBy(x => x.index / 2).ToList();

            var preFirstPair = pairs.First();
            var postLastPair = pairs.Last();

            // Divides range by the share of the axis the inner pairs cover. With two 0.05-wide
            // outer pairs and range 1.0 this gives 1/0.9, so a pair from 0.05 to 0.275 turns back
            // into 0.225 / 0.9 = 0.25.
            range /= 1 - Math.Abs(preFirstPair.First().value.Offset - preFirstPair.Last().value.Offset) - Math.Abs(postLastPair.First().value.Offset - postLastPair.Last().value.Offset);

            return pairs.Select(g => {
                var fst = g.First().value;
                var lst = g.Last().value;

                // Outer pairs get infinite ranges whatever their width; inner pairs get their
                // offset width times the rescaled range.
                var r = g.Key == 0
                    ? double.NegativeInfinity
                    : g.Key == (pairs.Count - 1)
                        ? double.PositiveInfinity
                        : range * Math.Abs(lst.Offset - fst.Offset);

                // Passes the right-hand stop's color as the start color, undoing the swap made in
                // ConvertItemsToBrushData; the final Reverse restores the top-down order with the
                // positive infinite item first.
                return itemCreator(r, lst.Color, fst.Color);
            }).Reverse().ToArray();
        }

        /// <summary>
        /// Finds the item for value through GetItem, so the same validation and exceptions apply.
        /// It then interpolates linearly from the item's StartColor at its upper edge to its
        /// EndColor at its lower edge.
        /// </summary>
        public static UIColorData GetColorData(IEnumerable<IUIColorScaleExItem> items, double value, double minimum = double.NaN, double maximum = double.NaN) {
            var item = GetItem(items, value, minimum, maximum);

            // GetItem returns null for a value outside the bounds when no matching infinite item
            // exists; that case maps to a fully transparent color.
            if (item == null) {
                return new UIColorData(0, 0, 0, 0);
            }

            // Solid bands, such as every band of the step templates, need no interpolation.
            if (item.StartColor.Equals(item.EndColor)) {
                return item.StartColor;
            }

            var itl = items.ToList();
            // Same finite range total as in GetItem, used to derive a missing maximum.
            var rng = itl.Aggregate(0.0, (acc, i) => double.IsInfinity(i.Range) ? acc : Math.Abs(acc + i.Range));

            // When maximum is given it is used directly, as in GetItem, because the band walk
            // below starts from the upper bound.
            if (double.IsNaN(maximum) || double.IsInfinity(maximum)) {
                maximum = minimum + rng;
            }

            // Walks down from maximum past every finite item before the chosen one to reach the
            // chosen item's upper edge; IndexOf uses Equals, so the first equal item in the list
            // decides the position.
            var startOfVal = maximum;

            for (var i = 0; i < itl.IndexOf(item); i++) {
                if (!double.IsInfinity(itl[i].Range)) {
                    startOfVal -= itl[i].Range;
                }
            }

            var startCol = item.StartColor;
            var stopCol = item.EndColor;
            // Distance below the upper edge as a fraction of the band. Take minimum 0, maximum 1,
            // a 0.25 band directly under the positive infinite item and value 0.875: the edge is
            // at 1.0, the distance is 0.125 and the fraction is 0.5, so each channel lands halfway
            // between the two colors.
            var headDst = Math.Abs(value - startOfVal);
            var headRel = (1.0 / item.Range) * headDst;

            // Each ARGB channel is interpolated and rounded separately; a fraction within 0..1
            // keeps every result inside the byte range.
            var valueCol = new UIColorData(
                (byte) (Math.Round(((stopCol.A - startCol.A)*headRel) + startCol.A)),
                (byte) (Math.Round(((stopCol.R - startCol.R)*headRel) + startCol.R)),
                (byte) (Math.Round(((stopCol.G - startCol.G)*headRel) + startCol.G)),
                (byte) (Math.Round(((stopCol.B - startCol.B)*headRel) + startCol.B))
            );

            return valueCol;
        }

        /// <summary>
        /// Returns the item whose band contains value, with bands laid out from maximum downward in
        /// list order. Minimum and maximum may be NaN or infinite to mean unset, but at least one
        /// must be finite, and the other is derived from the summed finite ranges. Throws
        /// ArgumentException for a null or empty list, infinite items that are misplaced or more
        /// than two, a NaN value or range, reversed bounds, or bounds that disagree with the
        /// ranges.
        /// </summary>
        public static IUIColorScaleExItem GetItem(IEnumerable<IUIColorScaleExItem> items, double value, double minimum = double.NaN, double maximum = double.NaN) {
            if (items?.Any() != true) {
                throw new ArgumentException("Items are Null or Empty", nameof(items));
            }

            var itemsList = items.ToList();
            var infItems = itemsList.Where(item => double.IsInfinity(item.Range)).ToList();

            // Infinite items are allowed only as the first or last entry; Equals compares them
            // with those two entries.
            if (infItems.Count > 2 ||
                infItems.Any(item =>
                    !Equals(item, itemsList.First()) &&
                    !Equals(item, itemsList.Last()))) {
                throw new ArgumentException("Item with infinity range can only be on start or on end of the list.");
            }

            if (double.IsNaN(value)) {
                throw new ArgumentException("Value must be set", nameof(value));
            }

            // Sum of the finite ranges, with the absolute value taken after each addition; for the
            // RGB template this is 0.25 + 0.5 + 0.25 = 1.0.
            var rng = itemsList.Aggregate(0.0, (acc, item) => {
                if (double.IsNaN(item.Range)) {
                    throw new ArgumentException("Range of item can not be NaN.", nameof(items));
                }

                return double.IsInfinity(item.Range) ? acc : Math.Abs(acc + item.Range);
            });

            if ((double.IsNaN(minimum) && (double.IsNaN(maximum) || double.IsInfinity(maximum))) ||
                (double.IsInfinity(minimum) && (double.IsNaN(maximum) || double.IsInfinity(maximum)))) {
                throw new ArgumentException("Minimum or Maximum must be set");
            }

            // Fills whichever bound is unset from the other; for the RGB template, minimum 0 with
            // maximum NaN gives maximum 1.0.
            if (double.IsNaN(maximum) || double.IsInfinity(maximum)) {
                maximum = minimum + rng;
            } else if (double.IsNaN(minimum) || double.IsInfinity(minimum)) {
                minimum = maximum - rng;
            }

            if (minimum > maximum) {
                throw new ArgumentException("Minimum must be smaller than Maximum");
            }

            // The span must equal the summed finite ranges to within one double epsilon scaled by
            // the magnitude of the bounds, so bounds given together have to be exact up to rounding.
            if (rng < 0.0 || Math.Abs(Math.Abs(maximum - minimum) - rng) > 2.220446049250313e-16 * Math.Max(1.0, Math.Max(Math.Abs(minimum), Math.Abs(maximum)))) {
                throw new ArgumentException("range of items must fit to Min and Max");
            }

            // Below the scale only a trailing negative infinite item matches; otherwise the method
            // returns null instead of throwing.
            if (value < minimum) {
                return double.IsNegativeInfinity(itemsList.Last().Range)
                    ? itemsList.Last()
                    : null;
            }

            // Above the scale only a leading positive infinite item matches.
            if (value > maximum) {
                return double.IsPositiveInfinity(itemsList.First().Range)
                    ? itemsList.First()
                    : null;
            }

            // Subtracts each finite range from maximum in turn and stops at the first item whose
            // lower edge is at or below value, skipping infinite items. With the RGB template and
            // bounds 0..1, value 0.6 passes edge 0.75 and stops at 0.25, picking the 0.5 band.
            // Value 0.75 stops at the first band, so a value on a boundary belongs to the upper
            // band.
            var startOfItem = maximum;
            var i = 0;

            for (; i < itemsList.Count; i++) {
                if (!double.IsInfinity(itemsList[i].Range)) {
                    startOfItem -= itemsList[i].Range;

                    if (startOfItem <= value) {
                        break;
                    }
                }
            }

            return itemsList[i];
        }

        /// <summary>
        /// Every band is a solid color, so GetColorData returns flat colors; the two false
        /// arguments make the template neither renamable nor deletable.
        /// </summary>
        public static IUIColorScaleTemplate RGBTemplate =>
            _RgbTemplate ?? (_RgbTemplate = CreateTemplate(
                Resources._RGB_,
                new UIColorScaleExItemViewModel[] {
                    new UIColorScaleExItemViewModel(
                        double.PositiveInfinity,
                        new UIColorData(_c27), new UIColorData(_c27)
                    ),
                    new UIColorScaleExItemViewModel(
                        0.25,
                        new UIColorData(_c55), new UIColorData(_c55)
                    ),
                    new UIColorScaleExItemViewModel(
                        0.5,
                        new UIColorData(_cad_green_01), new UIColorData(_cad_green_01)
                    ),
                    new UIColorScaleExItemViewModel(
                        0.25,
                        new UIColorData(_cad_blue_02), new UIColorData(_cad_blue_02)
                    ),
                    new UIColorScaleExItemViewModel(
                        double.NegativeInfinity,
                        new UIColorData(_c25), new UIColorData(_c25)
                    )
                },
                false, false
            ));

        /// <summary>
        /// Seven equal solid bands of 1/7 each; reading this property also creates
        /// RainbowGradientTemplate, whose brush becomes this template's BaseBrush.
        /// </summary>
        public static IUIColorScaleTemplate RainbowStepsTemplate =>
            _RainbowStepsTemplate ?? (_RainbowStepsTemplate = CreateTemplate(
                Resources._Rainbow_Steps_,
                new UIColorScaleExItemViewModel[] {
                    new UIColorScaleExItemViewModel(
                        double.PositiveInfinity,
                        new UIColorData(_c27), new UIColorData(_c27)
                    ),
                    new UIColorScaleExItemViewModel(
                        0.14285714285714285,
                        new UIColorData("#FFFF410F"), new UIColorData("#FFFF410F")
                    ),
                    new UIColorScaleExItemViewModel(
                        0.14285714285714285,
                        new UIColorData("#FFFFC32C"), new UIColorData("#FFFFC32C")
                    ),
                    new UIColorScaleExItemViewModel(
                        0.14285714285714285,
                        new UIColorData("#FF92D131"), new UIColorData("#FF92D131")
                    ),
                    new UIColorScaleExItemViewModel(
                        0.14285714285714285,
                        new UIColorData(_cad_green_01), new UIColorData(_cad_green_01)
                    ),
                    new UIColorScaleExItemViewModel(
                        0.14285714285714285,
                        new UIColorData("#FF00E1A5"), new UIColorData("#FF00E1A5")
                    ),
                    new UIColorScaleExItemViewModel(
                        0.14285714285714285,
                        new UIColorData("#FF03E1F0"), new UIColorData("#FF03E1F0")
                    ),
                    new UIColorScaleExItemViewModel(
                        0.14285714285714285,
                        new UIColorData("#FF1067B6"), new UIColorData("#FF1067B6")
                    ),
                    new UIColorScaleExItemViewModel(
                        double.NegativeInfinity,
                        new UIColorData(_c25), new UIColorData(_c25)
                    )
                },
                false, false, RainbowGradientTemplate.Brush
            ));

        /// <summary>
        /// Four bands whose end colors match the next band's start colors, so the brush and
        /// GetColorData give a continuous blend instead of steps.
        /// </summary>
        public static IUIColorScaleTemplate RainbowGradientTemplate =>
            _RainbowGradientTemplate ?? (_RainbowGradientTemplate = CreateTemplate(
                Resources._Rainbow_Gradient_,
                new UIColorScaleExItemViewModel[] {
                    new UIColorScaleExItemViewModel(
                        double.PositiveInfinity,
                        new UIColorData(_c27), new UIColorData(_c27)
                    ),
                    new UIColorScaleExItemViewModel(
                        0.25,
                        new UIColorData(_c27), new UIColorData(_c55)
                    ),
                    new UIColorScaleExItemViewModel(
                        0.25,
                        new UIColorData(_c55), new UIColorData(_cad_green_01)
                    ),
                    new UIColorScaleExItemViewModel(
                        0.25,
                        new UIColorData(_cad_green_01), new UIColorData(_cad_blue_02)
                    ),
                    new UIColorScaleExItemViewModel(
                        0.25,
                        new UIColorData(_cad_blue_02), new UIColorData(_c25)
                    ),
                    new UIColorScaleExItemViewModel(
                        double.NegativeInfinity,
                        new UIColorData(_c25), new UIColorData(_c25)
                    )
                },
                false, false
            ));

        /// <summary>
        /// Solid bands in the 0.25, 0.5, 0.25 layout of the RGB template with a different color
        /// set.
        /// </summary>
        public static IUIColorScaleTemplate PastelTemplate =>
            _PastelTemplate ?? (_PastelTemplate = CreateTemplate(
                Resources._Pastel_,
                new UIColorScaleExItemViewModel[] {
                    new UIColorScaleExItemViewModel(
                        double.PositiveInfinity,
                        new UIColorData(_c26), new UIColorData(_c26)
                    ),
                    new UIColorScaleExItemViewModel(
                        0.25,
                        new UIColorData(_c59), new UIColorData(_c59)
                    ),
                    new UIColorScaleExItemViewModel(
                        0.5,
                        new UIColorData(_c01), new UIColorData(_c01)
                    ),
                    new UIColorScaleExItemViewModel(
                        0.25,
                        new UIColorData(_c43), new UIColorData(_c43)
                    ),
                    new UIColorScaleExItemViewModel(
                        double.NegativeInfinity,
                        new UIColorData(_c45), new UIColorData(_c45)
                    )
                },
                false, false
            ));

        /// <summary>
        /// Symmetric scale: the two infinite items share one color and the two quarter bands share
        /// another, around a wider middle band.
        /// </summary>
        public static IUIColorScaleTemplate TrafficLightTemplate =>
            _TrafficLightTemplate ?? (_TrafficLightTemplate = CreateTemplate(
                Resources._TrafficLight_,
                new UIColorScaleExItemViewModel[] {
                    new UIColorScaleExItemViewModel(
                        double.PositiveInfinity,
                        new UIColorData(_c27), new UIColorData(_c27)
                    ),
                    new UIColorScaleExItemViewModel(
                        0.25,
                        new UIColorData(_c55), new UIColorData(_c55)
                    ),
                    new UIColorScaleExItemViewModel(
                        0.5,
                        new UIColorData(_cad_green_01), new UIColorData(_cad_green_01)
                    ),
                    new UIColorScaleExItemViewModel(
                        0.25,
                        new UIColorData(_c55), new UIColorData(_c55)
                    ),
                    new UIColorScaleExItemViewModel(
                        double.NegativeInfinity,
                        new UIColorData(_c27), new UIColorData(_c27)
                    )
                },
                false, false
            ));

        /// <summary>
        /// Reading this property builds every built-in template not yet created; the list is backed
        /// by a fixed-size array, so Add or Remove on it throws.
        /// </summary>
        public static IList<IUIColorScaleTemplate> DefaultTemplates => _DefaultTemplates ??
            (_DefaultTemplates = new [] {
                RGBTemplate,
                RainbowStepsTemplate,
                RainbowGradientTemplate,
                PastelTemplate,
                TrafficLightTemplate
            });
    }
}
