/*
 * View model for a color scale overlay on the main area that holds the bounds, the item list, tick
 * formatting and a collision filter, each stored through SetProperty. Its layout information comes
 * from a private OverlayInfoInt, which is created on the first request for each instance and then
 * reused. That object claims a full-height strip at the right edge and allows only one instance.
 */
namespace Zenlelio.WELVIREL.UI {
    using System.ComponentModel;
    using System.Linq;

    public sealed class UIColorScaleMainAreaOverlayViewModel : UIMainAreaOverlayViewModel, IUIColorScaleMainAreaOverlay {
        /// <summary>
        /// Both bounds start as NaN, the value GetItem and GetColorData treat as an unset bound.
        /// </summary>
        private double _Maximum = double.NaN;
        private double _Minimum = double.NaN;
        private System.Collections.Generic.IEnumerable<IUIColorScaleExItem> _ItemsSource = new UIObservableCollection<IUIColorScaleExItem>();
        private byte _TickPrecision = 4; // 0.0000 => four decimals
        private object _TicksAdditionalLabel;
        private UIColorScaleExTicksCollisionFilter _TicksCollisionFilter;
        private IUIMainAreaOverlayInfo _OverlayInfo;

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal override IUIMainAreaOverlayInfo GetInfo() {
            return GetOverlayInfo(this);
        }

        /// <summary>
        /// Returns null for any IUIColorScaleMainAreaOverlay that is not this view model; otherwise
        /// it creates the info object on the first call and returns the same object afterwards.
        /// </summary>
        internal static IUIMainAreaOverlayInfo GetOverlayInfo(IUIColorScaleMainAreaOverlay overlay) {
            IUIMainAreaOverlayInfo info = null;

            if (overlay is UIColorScaleMainAreaOverlayViewModel overlayViewModel) {
                info = overlayViewModel._OverlayInfo ?? (overlayViewModel._OverlayInfo = new OverlayInfoInt());
            }
            return info;
        }

        public double Maximum {
            get => _Maximum;
            set => SetProperty(ref _Maximum, value);
        }
        public double Minimum {
            get => _Minimum;
            set => SetProperty(ref _Minimum, value);
        }

        public System.Collections.Generic.IEnumerable<IUIColorScaleExItem> ItemsSource {
            get => _ItemsSource;
            set => SetProperty(ref _ItemsSource, value);
        }

        public byte TickPrecision {
            get => _TickPrecision;
            set => SetProperty(ref _TickPrecision, value);
        }

        public object TicksAdditionalLabel {
            get => _TicksAdditionalLabel;
            set => SetProperty(ref _TicksAdditionalLabel, value);
        }

        public UIColorScaleExTicksCollisionFilter TicksCollisionFilter {
            get => _TicksCollisionFilter;
            set => SetProperty(ref _TicksCollisionFilter, value);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private class OverlayInfoInt : IUIMainAreaOverlayInfo {
            /// <summary>
            /// Strip width plus left and right margins gives a full width of 66 + 20 + 20 = 106.
            /// </summary>
            private const double _OVERLAY_WIDTH = 66.0;
            private const double _OVERLAY_MARGIN_LFT = 20.0;
            private const double _OVERLAY_MARGIN_TOP = 68.0;
            private const double _OVERLAY_MARGIN_RGT = 20.0;
            private const double _OVERLAY_MARGIN_BTM = 66.0;
            private const double _OVERLAY_WIDTH_FULL = _OVERLAY_WIDTH + _OVERLAY_MARGIN_LFT + _OVERLAY_MARGIN_RGT;
            public object GetDefaultTemplateOrKey(double availableWidth, double availableHeight, double scaleX, double scaleY, System.Collections.Generic.IEnumerable<UIRectData> coveredAreas, out System.Collections.Generic.IEnumerable<UIRectData> newCoveredAreas) {
                // Starts as a full-height strip flush with the right edge; with availableWidth 800
                // it spans x 694 to 800.
                var area = new UIRectData(availableWidth - _OVERLAY_WIDTH_FULL, 0.0, _OVERLAY_WIDTH_FULL, availableHeight);

                // Each previously covered area, taken in reverse order, is handed to AlignArea,
                // which receives the strip by ref and can change it.
                foreach (var cvrdArea in coveredAreas.Reverse()) {
                    AlignArea(availableWidth, availableHeight, cvrdArea, ref area);
                }

                // Reports only the final strip as covered by this overlay, and returns the
                // interface name as the template key.
                newCoveredAreas = new[] { area };
                return nameof(IUIColorScaleMainAreaOverlay);
            }

            public object GetAlternativeTemplateOrKey(double width, double height, double scaleX, double scaleY, System.Collections.Generic.IEnumerable<UIRectData> coveredAreas, out System.Collections.Generic.IEnumerable<UIRectData> newCoveredAreas) {
                // No alternative layout: the key is null and no area is covered.
                newCoveredAreas = Enumerable.Empty<UIRectData>();
                return null;
            }

            public uint MaximumNumberOfInstances { get; } = 1U;
        }
    }
}
