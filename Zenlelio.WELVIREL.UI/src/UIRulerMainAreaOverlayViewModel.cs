namespace Zenlelio.WELVIREL.UI
{
    #region Using Directives

    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Enumerations;
    #endregion

    /// <summary>
    /// ViewModel of the ruler overlay in the main area.
    /// </summary>
    public sealed class UIRulerMainAreaOverlayViewModel : UIMainAreaOverlayViewModel, IUIRulerMainAreaOverlay
    {
        #region Definition

        /// <summary>
        /// A single stateless info object is shared by every ruler, because its result depends only
        /// on the size passed in.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class OverlayInfoInt : IUIMainAreaOverlayInfo
        {
            private const double _THRESHOLD_X = 340;
            private const double _THRESHOLD_Y = 200;

            #region IUIMainAreaOverlayInfo implementation

            public uint MaximumNumberOfInstances { get; } = 1;

            /// <summary>
            /// The ruler is offered only when the view is wider than 340 and taller than 200; on
            /// anything smaller it returns null. It never reserves area, so other overlays do not
            /// move aside for it.
            /// </summary>
            public object GetDefaultTemplateOrKey(double width, double height, double scaleX, double scaleY, IEnumerable<UIRectData> coveredAreas, out IEnumerable<UIRectData> newCoveredAreas)
            {
                newCoveredAreas = Enumerable.Empty<UIRectData>();
                return (width > _THRESHOLD_X) && (height > _THRESHOLD_Y) ? "IUIRulerMainAreaOverlay" : null;
            }
            public object GetAlternativeTemplateOrKey(double width, double height, double scaleX, double scaleY, IEnumerable<UIRectData> coveredAreas, out IEnumerable<UIRectData> newCoveredAreas)
            {
                newCoveredAreas = Enumerable.Empty<UIRectData>();
                return null;
            }

            #endregion
        }

        #endregion

        #region Fields

        /// <summary>
        /// Backing field for the <see cref="Mode"/> property.
        /// </summary>
        private EUIRulerMode _Mode;
        /// <summary>
        /// Backing field for the <see cref="OverlayInfo"/> property.
        /// </summary>
        private static IUIMainAreaOverlayInfo _OverlayInfo;

        #endregion
        #region IUIMainAreaOverlayInfo implementation

        #region Methods

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal override IUIMainAreaOverlayInfo GetInfo()
            => OverlayInfo;

        /// <summary>
        /// Gets or sets the pixels per unit. Applying a per mille factor is consided in the UserInterface by the value.
        /// </summary>
        public double PixelPerUnit
        {
            get => _PixelPerUnit;
            set => SetProperty(ref _PixelPerUnit, value, nameof(PixelPerUnit));
        }
        #region Properties

        /// <summary>
        /// Gets the unique default info for this overlay. The info is shared by all its instances.
        /// </summary>
        internal static IUIMainAreaOverlayInfo OverlayInfo
            => _OverlayInfo ?? (_OverlayInfo = new OverlayInfoInt());

        #endregion Properties

        #endregion

        #endregion

        #region IUIRulerMainAreaOverlay Implementation

        #region Properties

        /// <summary>
        /// Gets a list of units configured to be used.
        /// </summary>
        IEnumerable<IUIUnitDescription> IUIRulerMainAreaOverlay.Units => Units;
        /// <summary>
        /// Gets a list of units configured to be used.
        /// </summary>
        public IUIObservableCollection<IUIUnitDescription> Units { get; set; } = new UIObservableCollection<IUIUnitDescription>();

        /// <summary>
        /// Backing field of PixelPerUnit property.
        /// </summary>
        private double _PixelPerUnit = 60;

        /// <summary>
        /// Gets or sets the mode of the IUIRulerMainAreaOverlay.
        /// </summary>
        public EUIRulerMode Mode
        {
            get => _Mode;
            set => SetProperty(ref _Mode, value, nameof(Mode));
        }

        #endregion

        #endregion
    }
}
