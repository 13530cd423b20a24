/*
 * Provides the abstract base for overlay view models in the main area: each instance gets its own
 * Guid at construction and exposes tool tip, enabled and hidden state through SetProperty-backed
 * properties. The IUIMainAreaOverlayInfo members are implemented explicitly and forward to the
 * info object a subclass returns from GetInfo. When that object is null they fall back to a null
 * template, no new covered areas and a maximum of one instance. The static AlignArea helper is
 * called by overlay layouts, such as the navigation cube's, to move or shrink a candidate
 * rectangle so it clears an area already covered by another overlay.
 */
namespace Zenlelio.WELVIREL.UI
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    #endregion

    /// <summary>
    /// ViewModel of the Overlay in the main area.
    /// </summary>
    public abstract class UIMainAreaOverlayViewModel : UIViewModel, IUIMainAreaOverlay, IUIHideableItem, IUIMainAreaOverlayInfo
    {
        #region Fields
        
        protected const string _AlternativeSuffix = "Alternative";
        /// <summary>
        /// Backing field of the <see cref="Id"/> property.
        /// </summary>
        private Guid _Id;
        /// <summary>
        /// Backing field of the <see cref="ToolTip"/> property.
        /// </summary>
        private object _ToolTip;
        /// <summary>
        /// Backing field of the <see cref="IsEnabled"/> property.
        /// </summary>
        private bool _IsEnabled = true;
        /// <summary>
        /// Backing field of the <see cref="IsHidden"/> property.
        /// </summary>
        private bool _IsHidden;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="UIMainAreaOverlayViewModel"/>.
        /// </summary>
        protected UIMainAreaOverlayViewModel()
        {
            // The field is written directly, so the id is set without going through SetProperty
            // while the object is still being built.
            _Id = Guid.NewGuid();
        }
        #endregion

        #region IUIMainAreaOverlayInfo implementation
        
        #region Methods
        
        /// <summary>
        /// Subclasses supply the layout info here; returning null is allowed and handled by the
        /// explicit interface members below.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal abstract IUIMainAreaOverlayInfo GetInfo();
        
        /// <summary>
        /// Tests the edges of area against coveredArea in a fixed order (right, left, top, bottom),
        /// and only the first edge whose two corners both lie in coveredArea is handled. If no such
        /// pair exists, area is left unchanged.
        /// </summary>
        internal static void AlignArea(double width, double height, UIRectData coveredArea, ref UIRectData area)
        {
            if (coveredArea.Contains(area.TopRight) && coveredArea.Contains(area.BottomRight))
            {
                // Overlap is the distance from the covered area's left edge to this area's right
                // edge, e.g. area 800..1020 and covered left 900 give 120.
                double coveredAreaVertLineXNew = area.Right - coveredArea.Left;;
                double areaXNew = area.Left;
                double areaXTempNew = area.Left - coveredAreaVertLineXNew;;
                double areaWidthNew = area.Width;

                // Shifting left is only bounded by zero; with the numbers above the new left is
                // 680. From left 50 the shift would give -70, so the width is reduced instead.
                if (areaXTempNew >= 0)
                {
                    areaXNew = areaXTempNew;
                }
                else
                {
                    // The left edge stays put and the right edge is pulled back by the overlap,
                    // e.g. width 220 - 120 = 100. If the overlap exceeds the width, neither
                    // position nor width changes.
                    double areaWidthTempNew = areaWidthNew - coveredAreaVertLineXNew;

                    if (areaWidthTempNew >= 0)
                    {
                        areaWidthNew = areaWidthTempNew;
                    }
                }

                area = new UIRectData(areaXNew,
                                      area.Top,
                                      areaWidthNew,
                                      area.Height);
            }
            else if (coveredArea.Contains(area.TopLeft) && coveredArea.Contains(area.BottomLeft))
            {
                // Overlap runs from this area's left edge to the covered area's right edge.
                double coveredAreaVertLineXNew = coveredArea.Right - area.Left;
                double areaXNew = area.Left;
                double areaXTempNew = area.Left + coveredAreaVertLineXNew;
                double areaWidthNew = area.Width;

                // The shift must keep the right edge within the available width. Otherwise the
                // width shrinks, with the left edge moved past the covered area.
                if (areaXTempNew + areaWidthNew <= width)
                {
                    areaXNew = areaXTempNew;
                }
                else
                {
                    // Shrinking moves the left edge past the covered area while the right edge
                    // stays fixed, e.g. left 100, width 200, overlap 60 gives left 160, width 140.
                    double areaWidthTempNew = areaWidthNew - coveredAreaVertLineXNew;

                    if (areaWidthTempNew >= 0)
                    {
                        areaXNew = areaXTempNew;
                        areaWidthNew = areaWidthTempNew;
                    }
                }

                area = new UIRectData(areaXNew,
                                      area.Top,
                                      areaWidthNew,
                                      area.Height);
            }
            else if (coveredArea.Contains(area.TopLeft) && coveredArea.Contains(area.TopRight))
            {
                // Top edge covered: the area is pushed down by the distance to the covered area's
                // bottom, bounded by the available height.
                double coveredAreaHorLineYNew = coveredArea.Bottom - area.Top;
                double areaYNew = area.Top;
                double areaYTempNew = area.Top + coveredAreaHorLineYNew;
                double areaHeightNew = area.Height;

                if (areaYTempNew + area.Height <= height)
                {
                    areaYNew = areaYTempNew;
                }
                else
                {
                    // As in the left-edge case, the top moves past the covered area and the bottom
                    // stays fixed; an overlap larger than the height leaves the area unchanged.
                    double areaHeightTempNew = areaHeightNew - coveredAreaHorLineYNew;
                    if (areaHeightTempNew >= 0)
                    {
                        areaYNew = areaYTempNew;
                        areaHeightNew = areaHeightTempNew;
                    }
                }

                area = new UIRectData(area.Left,
                                      areaYNew,
                                      area.Width,
                                      areaHeightNew);
            }
            else if (coveredArea.Contains(area.BottomLeft) && coveredArea.Contains(area.BottomRight))
            {
                // Bottom edge covered: the area is pushed up by the overlap, bounded by zero, like
                // the right-edge case.
                double coveredAreaHorLineYNew = area.Bottom - coveredArea.Top;
                double areaYNew = area.Top;
                double areaYTempNew = area.Top - coveredAreaHorLineYNew;
                double areaHeightNew = area.Height;

                if (areaYTempNew >= 0)
                {
                    areaYNew = areaYTempNew;
                }
                else
                {
                    // The top stays put and the bottom is pulled up by the overlap, unless that
                    // would make the height negative.
                    double areaHeightTempNew = areaHeightNew - coveredAreaHorLineYNew;
                    if (areaHeightTempNew >= 0)
                    {
                        areaHeightNew = areaHeightTempNew;
                    }
                }

                area = new UIRectData(area.Left,
                                      areaYNew,
                                      area.Width,
                                      areaHeightNew);
            }
        }

        #region IUIMainAreaOverlayInfo implementation

        /// <summary>
        /// The out value is set first because the null-conditional call is skipped when GetInfo
        /// returns null, leaving no new covered areas and a null result; otherwise the info object
        /// assigns it.
        /// </summary>
        object IUIMainAreaOverlayInfo.GetDefaultTemplateOrKey(double width, double height, double scaleX, double scaleY, IEnumerable<UIRectData> coveredAreas, out IEnumerable<UIRectData> newCoveredAreas)
        {
            newCoveredAreas = Enumerable.Empty<UIRectData>();
            return GetInfo()?.GetDefaultTemplateOrKey(width, height, scaleX, scaleY, coveredAreas, out newCoveredAreas);
        }
        
        object IUIMainAreaOverlayInfo.GetAlternativeTemplateOrKey(double width, double height, double scaleX, double scaleY, IEnumerable<UIRectData> coveredAreas, out IEnumerable<UIRectData> newCoveredAreas)
        {
            newCoveredAreas = Enumerable.Empty<UIRectData>();
            return GetInfo()?.GetAlternativeTemplateOrKey(width, height, scaleX, scaleY, coveredAreas, out newCoveredAreas);
        }

        #endregion
        
        #endregion

        #region Properties
        
        /// <summary>
        /// Without an info object, at most one instance is reported.
        /// </summary>
        uint IUIMainAreaOverlayInfo.MaximumNumberOfInstances => GetInfo()?.MaximumNumberOfInstances ?? 1;
        #endregion

        #endregion

        #region IUIMainAreaOverlay Implementation

        #region Properties

        /// <summary>
        /// Gets an unique ID referencing the underlying overlay.
        /// </summary>
        public Guid Id
        {
            get => _Id;
            // The setter is internal; the navigation cube overlay assigns a fresh id through it
            // whenever its position changes.
            internal set => SetProperty(ref _Id, value);
        }

        /// <summary>
        /// Gets or sets the tool tip for this item.
        /// </summary>
        public object ToolTip
        {
            get => _ToolTip;
            set => SetProperty(ref _ToolTip, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the item is enabled or not.
        /// </summary>
        public bool IsEnabled
        {
            get => _IsEnabled;
            set => SetProperty(ref _IsEnabled, value);
        }

        #endregion

        #endregion

        #region IUIHideableItem Implementation

        #region Properties

        /// <summary>
        /// Gets or sets the value if the item should be hidden.
        /// </summary>
        public bool IsHidden
        {
            get => _IsHidden;
            set => SetProperty(ref _IsHidden, value);
        }

        #endregion

        #endregion

    }
}
