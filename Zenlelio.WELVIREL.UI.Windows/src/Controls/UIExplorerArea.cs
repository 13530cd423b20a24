/*
 * Provides a collapsible side area whose width the user drags with a thumb from the template, and
 * which opens or closes when the thumb is clicked without the width changing. The width lives in
 * ResizableAreaWidth. It is coerced to between zero and 28 column widths of the current spacing
 * scheme. It is given 14 column widths once the template is applied and resizing is on. Initialize
 * hooks the thumb's drag and capture events and Release unhooks them; between those calls a
 * capture records the starting width, drag deltas move the width and may expand or collapse the
 * area, and losing capture compares widths to detect a click. A spacing scheme change rescales the
 * width in proportion.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using Zenlelio.WELVIREL.UI.Enumerations;
    using Zenlelio.WELVIREL.UI.Windows.Enumerations;
    using Zenlelio.WELVIREL.UI.Windows.Helpers;

    /// <summary>
    /// Defines the UI explorer area.
    /// </summary>
    [TemplatePart(Name = THUMB_SITE_NAME, Type = typeof(Thumb))]
    public sealed class UIExplorerArea : UICollapsibleArea, IUISpacingSchemeControl
    {
        #region Constants

        /// <summary>
        /// Identifies the name converted to a unique identification so that this item can be accessed by your testing framework.
        /// </summary>
        public const string AUTOMATIONID_EXPBTN = "UIExplorerAreaExpanderButton";

        /// <summary>
        /// Identifies the name converted to a unique identification so that this item can be accessed by your testing framework.
        /// </summary>
        public const string AUTOMATIONID_THUMB_SITE = "UIExplorerAreaThumbSite";

        /// <summary>
        /// Identifies the <see cref="System.Windows.Controls.Primitives.Thumb"/> element used for resizing area width.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal const string THUMB_SITE_NAME = "PART_ThumbSite";

        #endregion

        #region Enumerations

        /// <summary>
        /// Defines the layer identities.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum LayerDefault
        {
            /// <summary>
            /// The background stroke.
            /// </summary>
            BgStroke = 0,

            /// <summary>
            /// The background fill.
            /// </summary>
            BgFill = 1,

            /// <summary>
            /// The thumb fill.
            /// </summary>
            ThumbFill = 2
        }

        /// <summary>
        /// Defines the spacings available for this control.
        /// </summary>
        public enum Spacing
        {
            /// <summary>
            /// The space between content borders and the <see cref="UICollapsibleArea.Content"/>.
            /// </summary>
            ContentWidth = 0,

            /// <summary>
            /// The padding space between content borders and its parts.
            /// </summary>
            ContentPadding = 1,

            /// <summary>
            /// Size defining the highest allowed header height. This value should be set by the container contolling the area.
            /// </summary>
            HeaderMaxHeight = 2,

            /// <summary>
            /// The padding space between header borders and the <see cref="UICollapsibleAreaExpanderButton"/>, and between <see cref="UICollapsibleAreaExpanderButton"/> and <see cref="UICollapsibleArea.TitleContent"/>.
            /// </summary>
            HeaderPadding = 3
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="IsResizable"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsResizableProperty = DependencyProperty.Register(
            nameof(IsResizable),
            typeof(bool),
            typeof(UIExplorerArea),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (o, args) =>
            {
                ((UIExplorerArea)o).OnIsResizableChanged((bool)args.NewValue);
            }));

        /// <summary>
        /// Identifies the <see cref="IsResizing"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsResizingProperty = DependencyProperty.Register(
            nameof(IsResizing),
            typeof(bool),
            typeof(UIExplorerArea),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, null, (o, value) =>
            {
                // While _IsResizingLocked is set, this coercion returns the current value, so any
                // outside write or binding to IsResizing is discarded; SetIsResizing lifts the
                // lock around its own write.
                return ((UIExplorerArea)o)._IsResizingLocked ? ((UIExplorerArea)o).IsResizing : value;
            }));

        /// <summary>
        /// Identifies the <see cref="ResizableAreaWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ResizableAreaWidthProperty = DependencyProperty.Register(
            nameof(ResizableAreaWidth),
            typeof(double),
            typeof(UIExplorerArea),
            new FrameworkPropertyMetadata(
                    double.NaN,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    null,
                    (o, value) => ((UIExplorerArea)o).CoerceResizableAreaWidth((value as double?) ?? ((UIExplorerArea)o).ResizableAreaWidth)));

        #endregion

        #region Fields

        /// <summary>
        /// Starts locked so IsResizing can only move through SetIsResizing.
        /// </summary>
        private bool _IsResizingLocked = true;

        /// <summary>
        /// Set in Initialize when the template has the part; Release detaches the handlers added
        /// here and clears it.
        /// </summary>
        private Thumb _ThumbSite;

        /// <summary>
        /// Its MaxWidth bounds the width during a drag and sets the quarter-width minimum for an
        /// expanded area.
        /// </summary>
        private FrameworkElement _CollapsibleElement;

        /// <summary>
        /// Null outside a mouse capture on the thumb, and once a drag has collapsed the area.
        /// </summary>
        private double? _SizeBeforeMouseCapture;

        /// <summary>
        /// Filled lazily from ApplicationResources the first time a column width is needed, then
        /// kept current by OnSpacingSchemeChanged.
        /// </summary>
        private EUISpacingScheme? _SpacingScheme;

        #endregion

        #region Constructors

        /// <summary>
        /// Overrides the default style key so the theme style registered for UIExplorerArea is
        /// used.
        /// </summary>
        static UIExplorerArea()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIExplorerArea), new FrameworkPropertyMetadata(typeof(UIExplorerArea)));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this area is resizable or not.
        /// </summary>
        [System.ComponentModel.Category("UI")]
        [System.ComponentModel.Description("Gets or sets a value indicating whether this area is resizable or not.")]
        public bool IsResizable
        {
            get
            {
                return (bool)GetValue(IsResizableProperty);
            }
            set
            {
                SetValue(IsResizableProperty, value);
            }
        }

        /// <summary>
        /// Gets a value that determines whether width is currently changing or not.
        /// </summary>
        [System.ComponentModel.Category("UI")]
        [System.ComponentModel.Description("Gets a value that determines whether width is currently changing or not.")]
        public bool IsResizing
        {
            get
            {
                return (bool)GetValue(IsResizingProperty);
            }
            set
            {
                // Public writes always throw; the value changes only through SetIsResizing.
                throw new Exception($"An attempt to modify read-only property {nameof(IsResizing)}");
            }
        }

        /// <summary>
        /// Gets or sets width of resizable area
        /// </summary>
        [System.ComponentModel.Description("Gets or sets width of resizable area")]
        [System.ComponentModel.Category("UI")]
        [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
        public double ResizableAreaWidth
        {
            get
            {
                return (double)GetValue(ResizableAreaWidthProperty);
            }
            set
            {
                SetValue(ResizableAreaWidthProperty, value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Coercion for ResizableAreaWidth. NaN keeps the current width and negatives become 0.
        /// Positive values are capped at 28 first-hierarchy column widths of the spacing scheme, so
        /// a column width of 20 caps the area at 560. If no column width can be resolved, the value
        /// passes with only the zero floor applied.
        /// </summary>
        private object CoerceResizableAreaWidth(double value)
        {
            if (double.IsNaN(value))
            {
                // Returning the property's present value makes a NaN write leave the width
                // unchanged; before any width is set that present value is the NaN default.
                return ResizableAreaWidth;
            }

            if (DoubleFloatHelpers.Compare(value, 0) < 0)
            {
                return 0d;
            }

            if (!_SpacingScheme.HasValue)
            {
                _SpacingScheme = ApplicationResources.GetSpacingScheme(this);
            }

            var spacing = ((IUILayersStorage)ApplicationResources.Instance).GetLayerSpacing(UIRaster.Spacing.ColumnWidth) as UILayerSpacing;
            var smallestColumnWidth = spacing?.GetThickness(_SpacingScheme.Value, EUILayoutAreaType.FirstHierarchy)?.Left;

            // Without a usable column width there is no upper cap.
            if (!smallestColumnWidth.HasValue || double.IsNaN(smallestColumnWidth.Value))
            {
                return value;
            }

            if (DoubleFloatHelpers.Compare(value, smallestColumnWidth.Value * 28) > 0)
            {
                return smallestColumnWidth * 28;
            }

            return value;
        }

        /// <summary>
        /// Gives the area a starting width of 14 column widths when it becomes resizable while its
        /// width is still NaN, for example 280 for a column width of 20, half the coercion cap.
        /// Before the template is applied it does nothing, so Initialize calls it again.
        /// SetCurrentValue keeps any binding on the width in place.
        /// </summary>
        private void OnIsResizableChanged(bool newValue)
        {
            if (LifeCycleManagement.IsTemplateApplied &&
                newValue &&
                double.IsNaN(ResizableAreaWidth))
            {
                if (!_SpacingScheme.HasValue)
                {
                    _SpacingScheme = ApplicationResources.GetSpacingScheme(this);
                }

                var spacing = ((IUILayersStorage)ApplicationResources.Instance).GetLayerSpacing(UIRaster.Spacing.ColumnWidth) as UILayerSpacing;
                var smallestColumnWidth = spacing?.GetThickness(_SpacingScheme.Value, EUILayoutAreaType.FirstHierarchy)?.Left;

                if (smallestColumnWidth.HasValue && !double.IsNaN(smallestColumnWidth.Value))
                {
                    SetCurrentValue(ResizableAreaWidthProperty, smallestColumnWidth * 14);
                }
            }
        }

        /// <summary>
        /// Maps thumb drags onto width and expansion. The proposed width is clamped between 0 and
        /// the collapsible element's MaxWidth. A width below a quarter of MaxWidth snaps to zero
        /// when the drag started collapsed, or else up to that quarter. With MaxWidth 400 the
        /// minimum is 100: from an expanded 150, a change of -80 gives 70 and snaps to 100, while
        /// -200 reaches 0 and collapses. From collapsed, +60 snaps back to 0 and changes nothing,
        /// while +120 sets 120 and expands.
        /// </summary>
        private void OnThumbSiteDragDelta(object sender, DragDeltaEventArgs e)
        {
            if (_CollapsibleElement != null)
            {
                var oldIsExpanded = IsExpanded;
                // A collapsed area counts as zero width, so the drag is measured from the closed
                // edge rather than from the stored width.
                var oldValue = oldIsExpanded ? ResizableAreaWidth : 0d;
                var newWidth = oldIsExpanded ? oldValue + e.HorizontalChange : e.HorizontalChange;
                var maxWidth = _CollapsibleElement.MaxWidth;
                var minExpandedWidth = maxWidth / 4;

                if (DoubleFloatHelpers.Compare(newWidth, maxWidth) > 0)
                {
                    newWidth = maxWidth;
                }

                if (DoubleFloatHelpers.Compare(newWidth, 0) < 0)
                {
                    newWidth = 0;
                }

                if (DoubleFloatHelpers.Compare(newWidth, 0) > 0 && DoubleFloatHelpers.Compare(newWidth, minExpandedWidth) < 0)
                {
                    newWidth = DoubleFloatHelpers.Equals(oldValue, 0) ? 0 : minExpandedWidth;
                }

                // When the width would not change, nothing is set and the event stays unhandled.
                if (!DoubleFloatHelpers.Equals(newWidth, oldValue))
                {
                    if (DoubleFloatHelpers.Compare(newWidth, 0) > 0)
                    {
                        SetCurrentValue(ResizableAreaWidthProperty, newWidth);
                        // Expanding from a drag is skipped while the expander is in MouseOver
                        // state; the change is made between the two SetIsLocked calls.
                        if (!oldIsExpanded &&
                            State != EUICollapsibleAreaExpanderState.MouseOver)
                        {
                            UIAnimationBehaviours.SetIsLocked(this, true);
                            SetCurrentValue(IsExpandedProperty, true);
                            UIAnimationBehaviours.SetIsLocked(this, false);
                        }
                    }
                    else
                    {
                        // Collapsing from a drag happens only when the expander state is Idle.
                        if (oldIsExpanded &&
                            State == EUICollapsibleAreaExpanderState.Idle)
                        {
                            UIAnimationBehaviours.SetIsLocked(this, true);
                            SetCurrentValue(IsExpandedProperty, false);
                            UIAnimationBehaviours.SetIsLocked(this, false);
                            // The width set below may equal the one at capture; forgetting that
                            // width keeps the release from taking this drag for a click.
                            _SizeBeforeMouseCapture = null;
                        }

                        // Even after a collapse the stored width becomes the quarter minimum, so a
                        // later expand reopens at that width rather than at zero.
                        SetCurrentValue(ResizableAreaWidthProperty, minExpandedWidth);
                    }

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Runs once the template is applied. It tags the expander button and thumb with their
        /// automation IDs and subscribes the thumb handlers that Release removes. It also fetches
        /// the collapsible element that bounds dragging, then reruns OnIsResizableChanged, whose
        /// earlier property callback was skipped before the template was applied.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            var toggleButton = GetTemplateChild<ToggleButton>(EXPANDER_TOGGLE_BUTTON_NAME);

            AutomationProperties.SetAutomationId(toggleButton, AUTOMATIONID_EXPBTN);

            // The thumb part is optional; without it the area can be neither dragged nor
            // click-toggled.
            _ThumbSite = GetTemplateChild(THUMB_SITE_NAME) as Thumb;
            if (_ThumbSite != null)
            {
                AutomationProperties.SetAutomationId(_ThumbSite, AUTOMATIONID_THUMB_SITE);
                _ThumbSite.DragDelta += OnThumbSiteDragDelta;
                _ThumbSite.GotMouseCapture += OnThumbSiteGotMouseCapture;
                _ThumbSite.LostMouseCapture += OnThumbSiteLostMouseCapture;
            }

            _CollapsibleElement = GetTemplateChild(COLLAPSIBLE_ELEMENT_NAME) as FrameworkElement;

            OnIsResizableChanged(IsResizable);
        }

        /// <summary>
        /// Adds the Explorer flag to the given layout area, or to the one read from UISettings when
        /// none is passed.
        /// </summary>
        protected override EUILayoutAreaType GetItemsLayoutArea(EUILayoutAreaType? initial = null)
        {
            return LayoutAreaHelpers.SetFlags(initial ?? UISettings.GetLayoutArea(this), EUILayoutAreaType.Explorer);
        }

        /// <summary>
        /// Mirrors Initialize: detaches the three thumb handlers and drops both template references
        /// before the base cleanup runs.
        /// </summary>
        protected override void Release()
        {
            if (_ThumbSite != null)
            {
                _ThumbSite.LostMouseCapture -= OnThumbSiteLostMouseCapture;
                _ThumbSite.GotMouseCapture -= OnThumbSiteGotMouseCapture;
                _ThumbSite.DragDelta -= OnThumbSiteDragDelta;
                _ThumbSite = null;
            }

            _CollapsibleElement = null;

            base.Release();
        }

        /// <summary>
        /// Records the width at the start of a press so the release can tell a click from a drag,
        /// and raises IsResizing for the duration.
        /// </summary>
        private void OnThumbSiteGotMouseCapture(object sender, MouseEventArgs e)
        {
            _SizeBeforeMouseCapture = ResizableAreaWidth;
            SetIsResizing(true);
        }

        /// <summary>
        /// Ends a press on the thumb. If the width still equals the value recorded at capture and
        /// the expander state is Idle, the press counts as a click and flips IsExpanded.
        /// object.Equals compares the boxed double? with the double, so a null record never
        /// matches; the record is null when there was no capture or when a drag collapsed the area.
        /// The record is cleared afterwards.
        /// </summary>
        private void OnThumbSiteLostMouseCapture(object sender, MouseEventArgs e)
        {
            SetIsResizing(false);

            if (object.Equals(_SizeBeforeMouseCapture, ResizableAreaWidth) &&
                State == EUICollapsibleAreaExpanderState.Idle)
            {
                SetCurrentValue(IsExpandedProperty, !IsExpanded);
            }

            _SizeBeforeMouseCapture = null;
        }

        /// <summary>
        /// The only path that changes IsResizing: it drops the coercion lock for the single
        /// SetValue and then restores it.
        /// </summary>
        private void SetIsResizing(bool value)
        {
            _IsResizingLocked = false;
            SetValue(IsResizingProperty, value);
            _IsResizingLocked = true;
        }

        /// <summary>
        /// Reacts to a spacing scheme change. When both schemes are known and the width is
        /// positive, the width is rescaled by the ratio of new to old column widths, so 280 with
        /// columns going from 20 to 16 becomes 224. The cached scheme is updated before the write
        /// so the coercion cap uses the new scheme.
        /// </summary>
        void IUISpacingSchemeControl.OnSpacingSchemeChanged(EUISpacingScheme? oldScheme, EUISpacingScheme? newScheme)
        {
            if (oldScheme.HasValue &&
                newScheme.HasValue)
            {
                var rowHeight = ResizableAreaWidth;

                if (!double.IsNaN(rowHeight) && DoubleFloatHelpers.Compare(rowHeight, 0) > 0)
                {
                    var spacing = ((IUILayersStorage)ApplicationResources.Instance).GetLayerSpacing(UIRaster.Spacing.ColumnWidth) as UILayerSpacing;
                    if (spacing != null)
                    {
                        var oldSpacingValue = spacing.GetThickness(oldScheme.Value, EUILayoutAreaType.FirstHierarchy)?.Left;
                        var newSpacingValue = spacing.GetThickness(newScheme.Value, EUILayoutAreaType.FirstHierarchy)?.Left;

                        if (oldSpacingValue.HasValue &&
                            !double.IsNaN(oldSpacingValue.Value) &&
                            newSpacingValue.HasValue &&
                            !double.IsNaN(newSpacingValue.Value))
                        {
                            _SpacingScheme = newScheme;
                            SetCurrentValue(ResizableAreaWidthProperty, rowHeight / oldSpacingValue.Value * newSpacingValue.Value);
                        }
                    }
                }
            }

            // Reached when rescaling was skipped, for example because a scheme is null or a column
            // width is missing: the cache takes the new scheme and the width is recoerced against
            // its cap. After a rescale the cache already matches, so this step does nothing.
            if (_SpacingScheme != newScheme)
            {
                _SpacingScheme = newScheme;
                CoerceValue(ResizableAreaWidthProperty);
            }
        }

        #endregion
    }
}
