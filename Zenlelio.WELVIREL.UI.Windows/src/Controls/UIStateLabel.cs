/*
 * Draws a text badge whose foreground and background brushes follow the EUIStateColor State, the
 * current color scheme and whether the control is enabled. ActualForeground and ActualBackground
 * resolve the brushes lazily from the application's layer storage and cache them in two fields.
 * Changes to State, IsEnabled or the color scheme clear those caches, so the next read looks the
 * brushes up again. State and IsEnabled changes also invalidate the base class's formatted text.
 * Padding, alignment, wrapping, font and trimming are fixed values rather than bindable
 * properties.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public sealed class UIStateLabel : UIBaseText
    {
        /// <summary>
        /// Names the resource layers passed to GetBrush: Txt* members select foreground brushes and
        /// Bg* members background brushes, one of each per state color.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum LayerDefault
        {
            TxtDefault,
            TxtGrey,
            TxtGreen,
            TxtRed,
            TxtYellow,
            TxtBlue,
            BgDefault,
            BgGrey,
            BgGreen,
            BgRed,
            BgYellow,
            BgBlue,
        }

        public enum Spacing
        {
            Margin
        }

        /// <summary>
        /// Cached brushes; null means the next getter call looks them up again.
        /// </summary>
        private Brush _Foreground;
        private Brush _Background;
        /// <summary>
        /// Holds the last scheme received by OnColorSchemeChanged; while it is null, brush lookups
        /// use default(EUIColorScheme).
        /// </summary>
        private Zenlelio.WELVIREL.UI.Enumerations.EUIColorScheme? _ColorScheme;

        /// <summary>
        /// Identifies the <see cref="State" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
            nameof(State), typeof(EUIStateColor), typeof(UIStateLabel),
            new FrameworkPropertyMetadata(EUIStateColor.Default, FrameworkPropertyMetadataOptions.AffectsRender,
                (d, e) => ((UIStateLabel) d).OnStateChanged()
            )
        );

        /// <inheritdoc cref="EUIStateColor" />
        [Category("UI")]
        [Description("Gets or sets state of control.")]
        public EUIStateColor State
        {
            get => (EUIStateColor) GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        protected override void OnColorSchemeChanged(Zenlelio.WELVIREL.UI.Enumerations.EUIColorScheme? oldScheme,
            Zenlelio.WELVIREL.UI.Enumerations.EUIColorScheme? newScheme)
        {
            // Only the scheme is stored and the caches are cleared; the brushes are looked up
            // again on the next ActualForeground or ActualBackground read.
            _ColorScheme = newScheme;
            _Foreground  = default;
            _Background  = default;
        }

        private void OnStateChanged()
        {
            _Foreground = default;
            _Background = default;
            // The caches are cleared before invalidating, so any read during the rebuild resolves
            // brushes for the new state.
            InvalidateFormattedText();
        }

        //--------------------------------------------------------------------------------------------------------------

        static UIStateLabel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(UIStateLabel), new FrameworkPropertyMetadata(typeof(UIStateLabel))
            );

            // Overrides the IsEnabled metadata for this type, keeping the default of true and
            // adding AffectsRender plus a callback, because the brush lookup depends on the
            // enabled state.
            IsEnabledProperty.OverrideMetadata(
                typeof(UIStateLabel), new FrameworkPropertyMetadata(
                    true, FrameworkPropertyMetadataOptions.AffectsRender,
                    (o, args) => ((UIStateLabel) o).OnIsEnabledChanged()
                )
            );
        }

        private void OnIsEnabledChanged()
        {
            _Foreground = default;
            _Background = default;
            InvalidateFormattedText();
        }

        /// <summary>
        /// Casts the shared ApplicationResources instance to IUILayersStorage, fetches the
        /// appearance for the layer and indexes it by scheme and state; if the appearance is not a
        /// UILayerAppearance, the result is null.
        /// </summary>
        private static Brush GetBrush(Enum layer, Zenlelio.WELVIREL.UI.Enumerations.EUIColorScheme colorScheme, EUILayerState state)
            => (((IUILayersStorage) ApplicationResources.Instance).GetLayerAppearance(layer) as UILayerAppearance)?[colorScheme, state];

        //------------------------------------------------------------------
        
        protected override Brush ActualForeground
        {
            get
            {
                // Compares the reference with null; if the lookup produced null, nothing is cached
                // and the lookup repeats on every read.
                if (_Foreground != default)
                {
                    return _Foreground;
                }

                var scheme = _ColorScheme ?? default;
                var state  = IsEnabled ? EUILayerState.Enabled : EUILayerState.Disabled;

                // For example, State Red on a disabled control resolves TxtRed with
                // EUILayerState.Disabled; Default and any value not listed fall back to
                // TxtDefault.
                switch (State)
                {
                    case EUIStateColor.Grey:
                        _Foreground = GetBrush(LayerDefault.TxtGrey, scheme, state);
                        break;
                    case EUIStateColor.Green:
                        _Foreground = GetBrush(LayerDefault.TxtGreen, scheme, state);
                        break;
                    case EUIStateColor.Red:
                        _Foreground = GetBrush(LayerDefault.TxtRed, scheme, state);
                        break;
                    case EUIStateColor.Yellow:
                        _Foreground = GetBrush(LayerDefault.TxtYellow, scheme, state);
                        break;
                    case EUIStateColor.Blue:
                        _Foreground = GetBrush(LayerDefault.TxtBlue, scheme, state);
                        break;
                    default:
                        _Foreground = GetBrush(LayerDefault.TxtDefault, scheme, state);
                        break;
                }

                return _Foreground;
            }
        }

        protected override Brush ActualBackground
        {
            get
            {
                // Uses the same caching and selection as ActualForeground, but with the Bg*
                // layers; State Green on an enabled control resolves BgGreen with
                // EUILayerState.Enabled.
                if (_Background != default)
                {
                    return _Background;
                }

                var scheme = _ColorScheme ?? default;
                var state  = IsEnabled ? EUILayerState.Enabled : EUILayerState.Disabled;

                switch (State)
                {
                    case EUIStateColor.Grey:
                        _Background = GetBrush(LayerDefault.BgGrey, scheme, state);
                        break;
                    case EUIStateColor.Green:
                        _Background = GetBrush(LayerDefault.BgGreen, scheme, state);
                        break;
                    case EUIStateColor.Red:
                        _Background = GetBrush(LayerDefault.BgRed, scheme, state);
                        break;
                    case EUIStateColor.Yellow:
                        _Background = GetBrush(LayerDefault.BgYellow, scheme, state);
                        break;
                    case EUIStateColor.Blue:
                        _Background = GetBrush(LayerDefault.BgBlue, scheme, state);
                        break;
                    default:
                        _Background = GetBrush(LayerDefault.BgDefault, scheme, state);
                        break;
                }

                return _Background;
            }
        }

        /// <summary>
        /// Fixed layout: 8 units of padding left and right, 5 on top and 6 at the bottom, with
        /// centered single-line text.
        /// </summary>
        protected override Thickness    ActualPadding { get; } = new Thickness(8, 5, 8, 6);
        protected override TextAlignment ActualTextAlignment { get; } = TextAlignment.Center;
        protected override TextWrapping  ActualTextWrapping { get; } = TextWrapping.NoWrap;

        protected override EFontSetting ActualFontSetting { get; } = EFontSetting.Label2;

        /// <summary>
        /// Because wrapping is off, long text is cut at a character boundary with an ellipsis.
        /// </summary>
        protected override TextTrimming ActualTextTrimming { get; } = TextTrimming.CharacterEllipsis;

        /// <summary>
        /// With no initializers, this returns the enum's default value and
        /// ActualIsShowLongTextAsToolTip returns false.
        /// </summary>
        protected override ETextTrimmingEllipsisPlacement ActualTextTrimmingEllipsisPlacement { get; }

        protected override bool ActualIsShowLongTextAsToolTip { get; }
    }
}
