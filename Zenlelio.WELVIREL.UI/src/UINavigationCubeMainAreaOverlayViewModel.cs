namespace Zenlelio.WELVIREL.UI
{
    #region Using Directives

    using System.ComponentModel;
    using System.Linq;
    using System.Numerics;
    using Enumerations;
    #endregion

    /// <summary>
    /// ViewModel of the navigation cube overlay in the main area.
    /// </summary>
    public sealed class UINavigationCubeMainAreaOverlayViewModel : UIMainAreaOverlayViewModel, IUINavigationCubeMainAreaOverlay
    {
        #region Fields

        /// <summary>
        /// Backing field of the <see cref="Rotation"/> property.
        /// </summary>
        private Quaternion _Rotation = Quaternion.Identity;
        /// <summary>
        /// Backing field of the <see cref="LookDirection"/> property.
        /// </summary>
        private Vector3 _LookDirection = new Vector3(-1, 0, 0);
        /// <summary>
        /// Backing field of the <see cref="UpDirection"/> property.
        /// </summary>
        private Vector3 _UpDirection = new Vector3(0, 0, 1);
        /// <summary>
        /// Backing field of the <see cref="RotationChangingTo"/> property.
        /// </summary>
        private Quaternion? _RotationChangingTo;
        /// <summary>
        /// Backing field of the <see cref="IsInPrintMode"/> property.
        /// </summary>
        private bool _IsInPrintMode;
        /// <summary>
        /// Backing field of the <see cref="Position"/> property.
        /// </summary>
        private EUIMainAreaNavigationCubePosition _Position;
        /// <summary>
        /// Backing field of OverlayInfo property.
        /// </summary>
        private IUIMainAreaOverlayInfo _OverlayInfo;
        #endregion

        #region IUIMainAreaOverlayInfo implementation

        #region Methods

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal override IUIMainAreaOverlayInfo GetInfo()
            => GetOverlayInfo(this);

        /// <summary>
        /// Returns null for any implementation other than this view model. The info is created on
        /// first request and cached per instance, because it reads that instance's Position.
        /// </summary>
        internal static IUIMainAreaOverlayInfo GetOverlayInfo(IUINavigationCubeMainAreaOverlay overlay)
        {
            IUIMainAreaOverlayInfo overlayInfo = null;
            if (overlay is UINavigationCubeMainAreaOverlayViewModel overlayVM)
            {
                overlayInfo = overlayVM._OverlayInfo ?? (overlayVM._OverlayInfo = new OverlayInfoInt(overlay));
            }
            return overlayInfo;
        }

        #endregion Methods
        #region Inner Classes
        /// <summary>
        /// Defines the OverlayInfoInt <see cref="IUIMainAreaOverlayInfo "/>.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class OverlayInfoInt : IUIMainAreaOverlayInfo
        {
            /// <summary>
            /// The cube is 140 square with a margin of 40 on each side, so the reserved area is 220
            /// by 220.
            /// </summary>
            private const double _OVERLAY_WIDTH = 140;
            private const double _OVERLAY_HEIGHT = 140;
            private const double _OVERLAY_MARGIN_LFT = 40;
            private const double _OVERLAY_MARGIN_TOP = 40;
            private const double _OVERLAY_MARGIN_RGT = 40;
            private const double _OVERLAY_MARGIN_BTM = 40;
            private const double _OVERLAY_WIDTH_FULL = _OVERLAY_WIDTH + _OVERLAY_MARGIN_LFT + _OVERLAY_MARGIN_RGT;
            private const double _OVERLAY_HEIGHT_FULL = _OVERLAY_HEIGHT + _OVERLAY_MARGIN_TOP + _OVERLAY_MARGIN_BTM;

            private readonly IUINavigationCubeMainAreaOverlay _Parent;

            public OverlayInfoInt(IUINavigationCubeMainAreaOverlay parent)
            {
                _Parent = parent;
            }

            #region IUIMainAreaOverlayInfo implementation

            public uint MaximumNumberOfInstances { get; } = 1;

            /// <summary>
            /// Places the cube in a bottom corner and then moves it away from the areas already in
            /// use. It reports its final rectangle as the only new covered area.
            /// </summary>
            public object GetDefaultTemplateOrKey(double availableWidth, double availableHeight, double scaleX, double scaleY, System.Collections.Generic.IEnumerable<UIRectData> coveredAreas, out System.Collections.Generic.IEnumerable<UIRectData> newCoveredAreas)
            {
                UIRectData area;
                switch (_Parent.Position)
                {
                    case EUIMainAreaNavigationCubePosition.BottomLeft:
                        // In a 1000 by 800 view, BottomLeft gives the rectangle (0, 580, 220,
                        // 220).
                        area = new UIRectData(0, availableHeight - _OVERLAY_HEIGHT_FULL, _OVERLAY_WIDTH_FULL, _OVERLAY_HEIGHT_FULL);
                        break;

                    // Any unknown position falls through to BottomRight. In a 1000 by 800 view
                    // that is (780, 580, 220, 220).
                    default:
                    case EUIMainAreaNavigationCubePosition.BottomRight:
                        area = new UIRectData(availableWidth - _OVERLAY_WIDTH_FULL, availableHeight - _OVERLAY_HEIGHT_FULL, _OVERLAY_WIDTH_FULL, _OVERLAY_HEIGHT_FULL);
                        break;
                }

                // Covered areas are applied from last to first. Each step works on the rectangle
                // left by the previous one, so the result depends on this order.
                foreach (var coveredArea in coveredAreas.Reverse())
                {
                    AlignArea(availableWidth, availableHeight, coveredArea, ref area);
                }

                newCoveredAreas = new[] { area };

                // The returned value is a template key string, so the view must hold a template
                // under this exact key.
                return "IUINavigationCubeMainAreaOverlay";
            }
            /// <summary>
            /// The cube has no alternative template, so it always returns null and reports nothing
            /// covered.
            /// </summary>
            public object GetAlternativeTemplateOrKey(double width, double height, double scaleX, double scaleY, System.Collections.Generic.IEnumerable<UIRectData> coveredAreas, out System.Collections.Generic.IEnumerable<UIRectData> newCoveredAreas)
            {
                newCoveredAreas = Enumerable.Empty<UIRectData>();
                return null;
            }
            #endregion
        }
        #endregion
        #endregion

        #region IUINavigationCubeMainAreaOverlay Implementation

        #region Properties

        /// <summary>
        /// Gets or sets an rotation that defines how the cube will be rotated.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Quaternion Rotation
        {
            get => _Rotation;
            set => SetProperty(ref _Rotation, value);
        }

        /// <summary>
        /// Gets or sets an rotation the cube is currently changing to. If this value is null, the cube is not changing its rotation.
        /// </summary>
        public Quaternion? RotationChangingTo
        {
            get => _RotationChangingTo;
            set => SetProperty(ref _RotationChangingTo, value);
        }

        /// <summary>
        /// Gets or sets the direction the cube should look at.
        /// </summary>
        public Vector3 LookDirection
        {
            get => _LookDirection;
            set => SetProperty(ref _LookDirection, value);
        }

        /// <summary>
        /// Gets or sets the direction which should be the default up direction.
        /// </summary>
        public Vector3 UpDirection
        {
            get => _UpDirection;
            set => SetProperty(ref _UpDirection, value);
        }

        /// <summary>
        /// Gets or sets the value if the drawing has printing preferences.
        /// </summary>
        public bool IsInPrintMode
        {
            get => _IsInPrintMode;
            set => SetProperty(ref _IsInPrintMode, value);
        }

        /// <summary>
        /// Gets or sets the position of the navigation cube.
        /// </summary>
        public EUIMainAreaNavigationCubePosition Position
        {
            get => _Position;
            set
            {
                // A different position gets a new Id, so the overlay counts as new and is laid out
                // again. The Id changes before the Position change is announced.
                if (_Position != value)
                {
                    Id = System.Guid.NewGuid();
                }
                SetProperty(ref _Position, value);
            }
        }
        #endregion

        #endregion
    }
}
