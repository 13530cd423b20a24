/*
 * Draws read-only text itself rather than through a text block. Measure lays Text out as a
 * FormattedText in the available width minus padding, arrange rebuilds it only when the final
 * width differs by more than half a unit, and render paints the background and then the text at
 * the padding offset. Subclasses supply brushes, padding, alignment, wrapping, trimming, ellipsis
 * placement and font setting through abstract properties read at each build. Font settings resolve
 * to theme definitions through a static cache that all instances share and Reset clears.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Base of the light-weight read-only text elements (<see cref="UIText"/>, <see cref="UITextLabel"/>,
    /// <see cref="UIStateLabel"/>): draws <see cref="Text"/> itself with the font of its font setting and
    /// the brushes, padding and trimming its subclass gives. A trimmed text can show in full as tooltip.
    /// </summary>
    public abstract class UIBaseText : FrameworkElement, IUIColorSchemeControl, IUIValidationLinkBehaviourControl
    {
        /// <summary>
        /// Inserted by the before- and middle-placement trimming loop; after-text placement leaves
        /// the ellipsis to FormattedText's own trimming.
        /// </summary>
        private const string _ELLIPSIS = "\u2026";

        /// <summary>
        /// Identifies the <see cref="Text" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(UIBaseText),
            new FrameworkPropertyMetadata(string.Empty,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
                (d, e) => ((UIBaseText) d).InvalidateFormattedText()
            )
        );

        /// <summary>
        /// Font definitions of the active theme, cached per font setting until <see cref="Reset"/>.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<EFontSetting, IFontDefinition> _Fonts = new System.Collections.Generic.Dictionary<EFontSetting, IFontDefinition>();

        /// <summary>
        /// Null after Text changes until the next measure or arrange builds it again; while null,
        /// OnRender draws only the background.
        /// </summary>
        private FormattedText _FormattedText;
        /// <summary>
        /// Set by every CreateFormattedText call and read by UpdateLongTextToolTip.
        /// </summary>
        private bool _IsTrimmed;

        [Category("UI")]
        [Description("Gets or sets the text content.")]
        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Each value is read anew whenever the text is built, so a changed value shows only once a
        /// layout pass or InvalidateFormattedText rebuilds it.
        /// </summary>
        protected abstract Brush ActualForeground { get; }
        protected abstract Brush ActualBackground { get; }
        protected abstract Thickness ActualPadding { get; }
        protected abstract TextAlignment ActualTextAlignment { get; }
        protected abstract TextWrapping ActualTextWrapping { get; }
        protected abstract EFontSetting ActualFontSetting { get; }
        protected abstract TextTrimming ActualTextTrimming { get; }
        protected abstract ETextTrimmingEllipsisPlacement ActualTextTrimmingEllipsisPlacement { get; }
        protected abstract bool ActualIsShowLongTextAsToolTip { get; }

        /// <summary>
        /// Forgets the cached theme fonts; called when the theme changes.
        /// </summary>
        public static void Reset()
        {
            // The lock is needed because the cache is static and shared; GetFont takes the same
            // lock. Text already laid out keeps its old font until it is rebuilt.
            lock (_Fonts)
            {
                _Fonts.Clear();
            }
        }

        protected virtual void OnColorSchemeChanged(EUIColorScheme? oldScheme, EUIColorScheme? newScheme)
        {
        }

        protected virtual void OnHasErrorChanged(bool? oldValue, bool? newValue)
        {
        }

        /// <summary>
        /// Repaints so OnRender reads the background again; the foreground is fixed inside the
        /// laid-out text and changes only when that text is rebuilt.
        /// </summary>
        void IUIColorSchemeControl.OnColorSchemeChanged(EUIColorScheme? oldScheme, EUIColorScheme? newScheme)
        {
            OnColorSchemeChanged(oldScheme, newScheme);
            InvalidateVisual();
        }

        void IUIValidationLinkBehaviourControl.OnHasErrorChanged(bool? oldValue, bool? newValue) => OnHasErrorChanged(oldValue, newValue);

        /// <summary>
        /// Drops the laid-out text, so the next measure builds it again.
        /// </summary>
        protected void InvalidateFormattedText()
        {
            _FormattedText = null;
            InvalidateMeasure();
            InvalidateVisual();
        }

        /// <summary>
        /// Shows the full text as tooltip while it is trimmed (and the subclass allows it).
        /// </summary>
        protected void UpdateLongTextToolTip()
        {
            // With the feature off, any tooltip is left as it is.
            if (!ActualIsShowLongTextAsToolTip)
            {
                return;
            }

            if (_IsTrimmed)
            {
                ToolTip = Text;
            }
            else if (ToolTip is string)
            {
                // Only a string tooltip is cleared, such as the one set above; a tooltip of
                // another type stays.
                ClearValue(ToolTipProperty);
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var padding = ActualPadding;
            // For example, an available width of 200 with padding 8 left and 12 right leaves 180,
            // never below 0. An infinite width stays infinite, so Build sets no width limit.
            var maxWidth = Math.Max(0, availableSize.Width - padding.Left - padding.Right);

            // Measure rebuilds on every call, picking up changed text, fonts or subclass values.
            _FormattedText = CreateFormattedText(Text ?? string.Empty, maxWidth);
            UpdateLongTextToolTip();

            // The desired size is the laid-out text plus padding, with trailing spaces counted in
            // the width.
            return new Size(_FormattedText.WidthIncludingTrailingWhitespace + padding.Left + padding.Right,
                            _FormattedText.Height + padding.Top + padding.Bottom);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var padding = ActualPadding;
            var width = Math.Max(0, finalSize.Width - padding.Left - padding.Right);
            // For example, text measured at 180 and arranged at 180.3 is kept; arranged at 150 it
            // is rebuilt, so wrapping and trimming match the space actually given.
            if (_FormattedText == null || Math.Abs(_FormattedText.MaxTextWidth - width) > 0.5)
            {
                _FormattedText = CreateFormattedText(Text ?? string.Empty, width);
                UpdateLongTextToolTip();
            }

            return finalSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The background fills the whole render size, padding included, beneath the text.
            var background = ActualBackground;
            if (background != null)
            {
                drawingContext.DrawRectangle(background, null, new Rect(RenderSize));
            }

            if (_FormattedText == null)
            {
                return;
            }

            var padding = ActualPadding;
            drawingContext.DrawText(_FormattedText, new Point(padding.Left, padding.Top));
        }

        private FormattedText CreateFormattedText(string text, double maxWidth)
        {
            var font = GetFont(ActualFontSetting);
            // Each typeface part comes from the theme font when there is one and falls back on its
            // own to this element's inherited TextElement value; a Custom setting takes only
            // inherited values.
            var typeface = new Typeface(font?.FontFamily ?? TextElement.GetFontFamily(this),
                                        font?.FontStyle ?? TextElement.GetFontStyle(this),
                                        font?.FontWeight ?? TextElement.GetFontWeight(this),
                                        font?.FontStretch ?? TextElement.GetFontStretch(this));
            // A NaN or infinite theme size falls back to the inherited font size.
            var fontSize = font != null && !double.IsNaN(font.FontSize) && !double.IsInfinity(font.FontSize) ? font.FontSize : TextElement.GetFontSize(this);
            if (font != null)
            {
                // Width and trimming are measured on the cased text, while the tooltip shows Text
                // as given.
                text = font.FontCasing switch
                {
                    System.Windows.Controls.CharacterCasing.Upper => text.ToUpper(CultureInfo.CurrentCulture),
                    System.Windows.Controls.CharacterCasing.Lower => text.ToLower(CultureInfo.CurrentCulture),
                    _ => text
                };
            }

            // These are captured once, so every Build in the trimming loop uses the same values.
            var pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            var wrapping = ActualTextWrapping;
            var trimming = ActualTextTrimming;
            var placement = ActualTextTrimmingEllipsisPlacement;

            FormattedText Build(string s)
            {
                var formatted = new FormattedText(s, CultureInfo.CurrentUICulture, FlowDirection, typeface, fontSize,
                                                  ActualForeground ?? Brushes.Black, pixelsPerDip)
                {
                    TextAlignment = ActualTextAlignment
                };
                // A limit is set only for a finite width when the text may wrap or trim, and it is
                // kept at least 1 so a zero width still gives a positive limit.
                if (!double.IsInfinity(maxWidth) && (wrapping != TextWrapping.NoWrap || trimming != TextTrimming.None))
                {
                    formatted.MaxTextWidth = Math.Max(1, maxWidth);
                }

                if (wrapping == TextWrapping.NoWrap)
                {
                    formatted.MaxLineCount = 1;
                }

                // Only after-text placement passes the trimming mode to FormattedText; before and
                // middle placements insert the ellipsis themselves in the loop below.
                if (placement == ETextTrimmingEllipsisPlacement.AfterTrimmedText)
                {
                    formatted.Trimming = trimming;
                }

                return formatted;
            }

            var result = Build(text);
            // Trimmed means the text laid out on one unlimited line is wider than maxWidth, for
            // example 240 wide in 180. Only that single-line width counts, whether or not the text
            // wraps.
            _IsTrimmed = trimming != TextTrimming.None && !double.IsInfinity(maxWidth) &&
                         new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection, typeface, fontSize, Brushes.Black, pixelsPerDip).WidthIncludingTrailingWhitespace > maxWidth;

            if (_IsTrimmed && placement != ETextTrimmingEllipsisPlacement.AfterTrimmedText && text.Length > 0)
            {
                // Characters are taken away before, or around the middle of, the text until it fits
                // together with the ellipsis.
                for (int removed = 1; removed <= text.Length; removed++)
                {
                    // Before placement drops leading characters: with "abcdef" and removed 2 it
                    // shows "…cdef". Middle placement keeps (length - removed) / 2 characters in
                    // front and the rest from the end: with length 6 and removed 3 it keeps "a" (3
                    // / 2 = 1) and "ef", showing "a…ef".
                    var shown = placement == ETextTrimmingEllipsisPlacement.BeforeTrimmedText
                        ? _ELLIPSIS + text.Substring(removed)
                        : text.Substring(0, (text.Length - removed) / 2) + _ELLIPSIS + text.Substring((text.Length - removed) / 2 + removed);
                    result = Build(shown);
                    // The loop stops at the smallest removal that fits. If none fits, the last
                    // build, with every character removed, is the ellipsis alone and is kept.
                    if (result.WidthIncludingTrailingWhitespace <= maxWidth)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A Custom setting never asks the theme and yields null, so CreateFormattedText uses the
        /// inherited font values.
        /// </summary>
        private static IFontDefinition GetFont(EFontSetting setting)
        {
            if (setting == EFontSetting.Custom)
            {
                return null;
            }

            lock (_Fonts)
            {
                // A missing theme or setting is cached as null too, so later calls return null
                // without asking the theme again until Reset.
                if (!_Fonts.TryGetValue(setting, out var font))
                {
                    font = ApplicationResources.Instance.ActiveTheme?.Settings?[setting];
                    _Fonts[setting] = font;
                }

                return font;
            }
        }
    }
}
