/*
 * A single-line text label that picks its font and foreground brush from its Mode, enabled state,
 * error flag and colour scheme. The font setting and brush are computed on first read and cached.
 * The change callbacks for mode, enabled state, colour scheme and error clear those caches so the
 * next read recomputes them. Brushes are looked up in the application's layer appearance storage
 * by layer key, scheme and state.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public sealed class UITextLabel : UIBaseText
    {
        /// <summary>
        /// Mode defaults to Label. A change affects measure and runs OnModeChanged to drop the
        /// cached font and brush.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(nameof (Mode), typeof (EUITextLabelMode), typeof (UITextLabel), new FrameworkPropertyMetadata(EUITextLabelMode.Label, FrameworkPropertyMetadataOptions.AffectsMeasure, (d, e) => ((UITextLabel) d).OnModeChanged()));
        /// <summary>
        /// Null means the font must be derived from Mode again on the next read.
        /// </summary>
        private EFontSetting? _ActualFontSetting;
        /// <summary>
        /// Null forces ActualForeground to rebuild the brush.
        /// </summary>
        private Brush _Foreground;
        private EUIColorScheme? _ColorScheme;
        private bool _HasError;

        /// <summary>
        /// These are passed to GetBrush as layer keys. The enum type, not the shared member name
        /// Txt, separates Label mode from the other modes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum LayerDefault
        {
            Txt,
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum LayerModeSubHeadline
        {
            Txt,
        }

        protected override Thickness ActualPadding { get; } = new Thickness(0.0);

        /// <summary>
        /// With no wrapping and character ellipsis, long text is cut to one line and shown in full
        /// as a tooltip.
        /// </summary>
        protected override TextWrapping ActualTextWrapping { get; } = TextWrapping.NoWrap;

        protected override TextTrimming ActualTextTrimming { get; } = TextTrimming.CharacterEllipsis;

        protected override bool ActualIsShowLongTextAsToolTip { get; } = true;

        [Description("Gets or sets appearance mode of control.")]
        [Category("UI")]
        public EUITextLabelMode Mode
        {
            get => (EUITextLabelMode) GetValue(UITextLabel.ModeProperty);
            set => SetValue(UITextLabel.ModeProperty, value);
        }

        static UITextLabel()
        {
            // Keeps the default of true and adds a callback that clears the cached brush, so
            // disabled text uses the Disabled layer state.
            UIElement.IsEnabledProperty.OverrideMetadata(typeof (UITextLabel), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender, (o, args) => ((UITextLabel) o).OnIsEnabledChanged()));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof (UITextLabel), new FrameworkPropertyMetadata(typeof (UITextLabel)));
        }

        public UITextLabel()
        {
        }

        protected override void OnColorSchemeChanged(EUIColorScheme? oldScheme, EUIColorScheme? newScheme)
        {
            this._ColorScheme = newScheme;
            this._Foreground = null;
        }

        protected override void OnHasErrorChanged(bool? oldValue, bool? newValue)
        {
            // A null value counts as no error.
            this._HasError = newValue.GetValueOrDefault();
            this._Foreground = null;
            this.InvalidateVisual();
        }

        private void OnModeChanged()
        {
            this._ActualFontSetting = new EFontSetting?();
            this._Foreground = null;
            this.InvalidateFormattedText();
        }

        private void OnIsEnabledChanged()
        {
            this._Foreground = null;
            this.InvalidateFormattedText();
        }

        /// <summary>
        /// Returns null when the stored appearance is not a UILayerAppearance; otherwise indexes it
        /// by scheme and state.
        /// </summary>
        private static Brush GetBrush(Enum layer, EUIColorScheme colorScheme, EUILayerState state) => (((IUILayersStorage) ApplicationResources.Instance).GetLayerAppearance(layer) as UILayerAppearance)?[colorScheme, state];

        protected override Brush ActualForeground
        {
            get
            {
                if (this._Foreground != null)
                    return this._Foreground;
                // The error check comes first, so a disabled label with an error still uses
                // ValidationFill in the Enabled state. A null scheme falls back to the enum's
                // default value.
                if (this._HasError)
                    this._Foreground = UITextLabel.GetBrush(UICommonLayers.LayerDefault.ValidationFill, this._ColorScheme.GetValueOrDefault(), EUILayerState.Enabled);
                else if (this.IsEnabled)
                    this._Foreground = UITextLabel.GetBrush(this.Mode == EUITextLabelMode.Label ? UITextLabel.LayerDefault.Txt : UITextLabel.LayerModeSubHeadline.Txt, this._ColorScheme.GetValueOrDefault(), EUILayerState.Enabled);
                else
                    this._Foreground = UITextLabel.GetBrush(this.Mode == EUITextLabelMode.Label ? UITextLabel.LayerDefault.Txt : UITextLabel.LayerModeSubHeadline.Txt, this._ColorScheme.GetValueOrDefault(), EUILayerState.Disabled);
                // If the lookup returned null, the cache stays null and the next read tries again.
                return this._Foreground;
            }
        }

        /// <summary>
        /// These have no setter or initializer, so they always return their type's default value.
        /// </summary>
        protected override Brush ActualBackground { get; }

        protected override TextAlignment ActualTextAlignment { get; }

        protected override EFontSetting ActualFontSetting {
            get
            {
                if (this._ActualFontSetting.HasValue)
                    return this._ActualFontSetting.Value;
                // Label mode maps to Label1; every other mode maps to Subtitle2.
                this._ActualFontSetting = new EFontSetting?(this.Mode == EUITextLabelMode.Label ? EFontSetting.Label1 : EFontSetting.Subtitle2);
                return this._ActualFontSetting.Value;
            }
        }

        protected override ETextTrimmingEllipsisPlacement ActualTextTrimmingEllipsisPlacement { get; }
    }
}
