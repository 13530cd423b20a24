/*
 * Displays read-only text whose appearance is set through public dependency properties: brushes,
 * padding, alignment, wrapping, trimming, ellipsis placement, font setting and the long-text
 * tooltip switch. Each Actual* override hands the matching property value to the UIBaseText base
 * class unchanged. The exception is ActualFontSetting, which falls back to
 * UISettings.GetDefaultFontSetting until FontSetting has been assigned. Most change callbacks
 * invalidate the base's formatted text so the next render uses the new values; FontSetting also
 * refreshes the long-text tooltip, and ellipsis placement only invalidates while trimming is
 * active. A coerce callback on FontSetting records that a value was assigned, and that record is
 * what moves ActualFontSetting away from the UISettings default.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Represents a control that displays a read-only text.
    /// </summary>
    public sealed class UIText : UIBaseText
    {
        /// <summary>
        /// Identifies the <see cref="Background" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(
            nameof(Background), typeof(Brush), typeof(UIText),
            new FrameworkPropertyMetadata(default(Brush), FrameworkPropertyMetadataOptions.AffectsRender)
        );

        public enum Spacing
        {
            Margin
        }

        /// <summary>
        /// Identifies the <see cref="FontSetting" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty FontSettingProperty = DependencyProperty.Register(
            nameof(FontSetting), typeof(EFontSetting), typeof(UIText),
            new FrameworkPropertyMetadata(EFontSetting.Custom,
                FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure,
                (o, args) =>
                {
                    // The formatted text is invalidated first, then the long-text tooltip is
                    // updated; FontSetting is the only property here whose change also calls
                    // UpdateLongTextToolTip.
                    var control = (UIText) o;
                    control.InvalidateFormattedText();

                    control.UpdateLongTextToolTip();
                },
                (o, value) =>
                {
                    // This coerce callback leaves the value unchanged and only sets
                    // _IsFontSettingSet. Assigning any value, even the default
                    // EFontSetting.Custom, sets the flag, and nothing here clears it again.
                    var control = (UIText) o;
                    control._IsFontSettingSet = true;
                    return value;
                }
            )
        );

        /// <summary>
        /// Identifies the <see cref="Foreground" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty = TextElement.ForegroundProperty.AddOwner(
            typeof(UIText), new FrameworkPropertyMetadata((d, e) => ((UIText) d).InvalidateFormattedText())
        );

        /// <summary>
        /// Identifies the <see cref="IsShowLongTextAsToolTip" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsShowLongTextAsToolTipProperty = DependencyProperty.Register(
            nameof(IsShowLongTextAsToolTip), typeof(bool), typeof(UIText), new PropertyMetadata(true)
        );

        /// <summary>
        /// Identifies the <see cref="Padding" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register(
            nameof(Padding), typeof(Thickness), typeof(UIText),
            new FrameworkPropertyMetadata(new Thickness(0),
                FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange,
                (d, e) => ((UIText) d).InvalidateFormattedText()
            )
        );

        /// <summary>
        /// Identifies the <see cref="TextAlignment" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register(
            nameof(TextAlignment), typeof(TextAlignment), typeof(UIText),
            new FrameworkPropertyMetadata(TextAlignment.Left,
                FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange,
                (d, e) => ((UIText) d).InvalidateFormattedText()
            )
        );

        /// <summary>
        /// Identifies the <see cref="TextTrimming" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextTrimmingProperty = DependencyProperty.Register(
            nameof(TextTrimming), typeof(TextTrimming), typeof(UIText),
            new FrameworkPropertyMetadata(TextTrimming.None,
                FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange,
                (d, e) => ((UIText) d).InvalidateFormattedText()
            )
        );

        /// <summary>
        /// Identifies the <see cref="TextTrimmingEllipsisPlacement" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextTrimmingEllipsisPlacementProperty = DependencyProperty.Register(
            nameof(TextTrimmingEllipsisPlacement), typeof(ETextTrimmingEllipsisPlacement), typeof(UIText),
            new FrameworkPropertyMetadata(ETextTrimmingEllipsisPlacement.AfterTrimmedText,
                FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange,
                (d, e) => ((UIText) d).OnTextTrimmingEllipsisPlacementChanged()
            )
        );

        /// <summary>
        /// Identifies the <see cref="TextWrapping" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register(
            nameof(TextWrapping), typeof(TextWrapping), typeof(UIText),
            new FrameworkPropertyMetadata(TextWrapping.NoWrap,
                FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure,
                (d, e) => ((UIText) d).InvalidateFormattedText()
            )
        );

        /// <summary>
        /// ActualFontSetting reads this flag to choose between FontSetting and the UISettings
        /// default.
        /// </summary>
        private bool _IsFontSettingSet;

        //---------------------------------------------------------------------
        
        [Category("UI")]
        [Description("Gets or sets the Brush used to fill the background of content area.")]
        public Brush Background
        {
            // Defaults to null; it is marked AffectsRender with no callback and reaches the base
            // as ActualBackground.
            get => (Brush) GetValue(BackgroundProperty);
            set => SetValue(BackgroundProperty, value);
        }

        /// <inheritdoc cref="EFontSetting" />
        [Category("UI")]
        [Description("Gets or sets font settings applied to the text content.")]
        public EFontSetting FontSetting
        {
            get => (EFontSetting) GetValue(FontSettingProperty);
            set => SetValue(FontSettingProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets the Brush applied to the text content.")]
        public Brush Foreground
        {
            // Shares TextElement.ForegroundProperty, so Foreground and TextElement.Foreground
            // address the same value on this control; its callback invalidates the formatted text.
            get => (Brush) GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets whether auto-generated tooltip for a long text is shown or not.")]
        public bool IsShowLongTextAsToolTip
        {
            // Defaults to true. It is registered with plain PropertyMetadata and no callback, so a
            // change invalidates nothing here and reaches the base only when it reads
            // ActualIsShowLongTextAsToolTip.
            get => (bool) GetValue(IsShowLongTextAsToolTipProperty);
            set => SetValue(IsShowLongTextAsToolTipProperty, value);
        }

        [Category("UI")]
        [Description(
            "Gets or sets a value that indicates the thickness of padding space between the boundaries of the content area, and displayed content."
        )]
        public Thickness Padding
        {
            // Defaults to zero on all sides; it flags arrange and render rather than measure, and
            // its callback invalidates the formatted text.
            get => (Thickness) GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        /// <inheritdoc cref="TextAlignment" />
        [Category("UI")]
        [Description("Gets or sets a value that indicates the horizontal alignment of text content.")]
        public TextAlignment TextAlignment
        {
            // Defaults to TextAlignment.Left.
            get => (TextAlignment) GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        /// <inheritdoc cref="TextTrimming" />
        [Category("UI")]
        [Description("Gets or sets the text trimming behavior to employ when content overflows the content area.")]
        public TextTrimming TextTrimming
        {
            // Defaults to TextTrimming.None; while trimming is None, TextTrimmingEllipsisPlacement
            // changes are ignored.
            get => (TextTrimming) GetValue(TextTrimmingProperty);
            set => SetValue(TextTrimmingProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets the ellipsis placement for a trimmed text.")]
        public ETextTrimmingEllipsisPlacement TextTrimmingEllipsisPlacement
        {
            // Defaults to AfterTrimmedText; changes go through
            // OnTextTrimmingEllipsisPlacementChanged instead of invalidating directly.
            get => (ETextTrimmingEllipsisPlacement) GetValue(TextTrimmingEllipsisPlacementProperty);
            set => SetValue(TextTrimmingEllipsisPlacementProperty, value);
        }

        /// <inheritdoc cref="TextWrapping" />
        [Category("UI")]
        [Description("Gets or sets how control should wrap text.")]
        public TextWrapping TextWrapping
        {
            // Defaults to NoWrap; unlike alignment and trimming it flags measure, since wrapping
            // can change the desired height.
            get => (TextWrapping) GetValue(TextWrappingProperty);
            set => SetValue(TextWrappingProperty, value);
        }
        
        //-----------------------------------------------------------------

        static UIText()
        {
            // Makes WPF resolve the default style keyed by UIText instead of the base class's
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(UIText), new FrameworkPropertyMetadata(typeof(UIText))
            );
        }

        private void OnTextTrimmingEllipsisPlacementChanged()
        {
            // Placement has no effect while trimming is None, so the formatted text is left alone;
            // turning TextTrimming on later runs its own invalidation, which picks up the current
            // placement.
            if (TextTrimming != TextTrimming.None)
            {
                InvalidateFormattedText();
            }
        }

        //---------------------------------------------------------------------

        protected override Brush                     ActualForeground => Foreground;
        /// <summary>
        /// These overrides pass each public property through unchanged, so the base class reads
        /// exactly the values set on the control.
        /// </summary>
        protected override Brush                     ActualBackground => Background;
        protected override Thickness                 ActualPadding => Padding;
        protected override TextAlignment             ActualTextAlignment => TextAlignment;
        protected override TextWrapping              ActualTextWrapping => TextWrapping;
        /// <summary>
        /// Until FontSetting has gone through its coerce callback, the font comes from
        /// UISettings.GetDefaultFontSetting for this instance. For example, a control never given a
        /// FontSetting uses that default, while one explicitly set to Custom uses Custom.
        /// </summary>
        protected override EFontSetting              ActualFontSetting => _IsFontSettingSet ? FontSetting : UISettings.GetDefaultFontSetting(this);
        protected override TextTrimming              ActualTextTrimming => TextTrimming;
        protected override ETextTrimmingEllipsisPlacement ActualTextTrimmingEllipsisPlacement => TextTrimmingEllipsisPlacement;
        protected override bool                      ActualIsShowLongTextAsToolTip => IsShowLongTextAsToolTip;
    }
}
