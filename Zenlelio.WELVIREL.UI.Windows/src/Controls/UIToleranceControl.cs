/*
 * Implements a WPF control that edits a tolerance as an upper and a lower bound, each held in a
 * UINumericBox that is built in code and inserted into the template's main panel. A link toggle
 * can tie the bounds so that each is the negative of the other, and an overlay text box can show a
 * single "±" value or a unilateral value. Changes flow from the dependency properties through
 * coerce callbacks, change handlers and bindings into the boxes, and edits flow back through those
 * bindings. Until the control is both loaded and templated, coerce callbacks park incoming values
 * in deferred fields. UpdateDeferredInitializedValues replays them later.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;
using Zenlelio.WELVIREL.UI.Windows.Properties;


namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    using System.Collections.Generic;


    /// <summary>
    /// Control for defining a deviation tolerance with lower an upper bound.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    [TemplatePart(Name = UIToleranceControl._MAIN_PANEL_NAME, Type = typeof(Panel))]
    [TemplatePart(Name = UIToleranceControl.COMMON_VALUE_BOX_NAME, Type = typeof(UITextBox))]
    [TemplatePart(Name = UIToleranceControl._LINK_CONTROL_NAME, Type = typeof(UIToggleButton))]
    public class UIToleranceControl : Control, IDisposable
    {
        #region Events
        /// <summary>
        /// Identifies the <see cref="UpperToleranceChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent UpperToleranceChangedEvent =
                EventManager.RegisterRoutedEvent(
                        nameof(UpperToleranceChanged),
                        RoutingStrategy.Bubble,
                        typeof(RoutedPropertyChangedEventHandler<double>),
                        typeof(UIToleranceControl));

        /// <summary>
        /// Identifies the <see cref="LowerToleranceChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent LowerToleranceChangedEvent =
                EventManager.RegisterRoutedEvent(
                        nameof(LowerToleranceChanged),
                        RoutingStrategy.Bubble,
                        typeof(RoutedPropertyChangedEventHandler<double>),
                        typeof(UIToleranceControl));

        /// <summary>
        /// Identifies the <see cref="IsoToleranceChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent IsoToleranceChangedEvent =
                EventManager.RegisterRoutedEvent(
                        nameof(IsoToleranceChanged),
                        RoutingStrategy.Bubble,
                        typeof(RoutedPropertyChangedEventHandler<string>),
                        typeof(UIToleranceControl));

        /// <summary>
        /// Propagated when <see cref="UIToleranceControl.UpperTolerance"/> changed.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> UpperToleranceChanged
        {
            // Handlers are stored on the routed event, so with the Bubble strategy they also reach
            // listeners on ancestor elements; the event is raised from the UpperTolerance
            // property-changed callback.
            add { AddHandler(UpperToleranceChangedEvent, value); }
            remove { RemoveHandler(UpperToleranceChangedEvent, value); }
        }

        /// <summary>
        /// Propagated when <see cref="UIToleranceControl.LowerTolerance"/> changed.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> LowerToleranceChanged
        {
            // Raised from the LowerTolerance property-changed callback, after
            // OnLowerToleranceChanged has run.
            add { AddHandler(LowerToleranceChangedEvent, value); }
            remove { RemoveHandler(LowerToleranceChangedEvent, value); }
        }

        /// <summary>
        /// Propagated when <see cref="UIToleranceControl.IsoTolerance"/> changed.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<string> IsoToleranceChanged
        {
            // Raised with the old and new strings from the IsoTolerance change callback, after
            // OnIsoToleranceChanged has run.
            add { AddHandler(IsoToleranceChangedEvent, value); }
            remove { RemoveHandler(IsoToleranceChangedEvent, value); }
        }
        #endregion Events

        #region Props
        #region DPs

        /// <summary>
        /// DependencyProperty Id for accessing the Property of UIToleranceControl called IsBraceVisible.
        /// </summary>
        public static readonly DependencyProperty IsBraceVisibleProperty =
                DependencyProperty.Register(
                        nameof(IsBraceVisible),
                        typeof(bool),
                        typeof(UIToleranceControl),
                        new FrameworkPropertyMetadata(
                                true,
                                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// DependencyProperty Id for accesing the Property of UIToleranceControl called IsEmptyAllowed.
        /// </summary>
        public static readonly DependencyProperty IsEmptyAllowedProperty =
                DependencyProperty.Register(
                        nameof(IsEmptyAllowed),
                        typeof(bool),
                        typeof(UIToleranceControl),
                        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// DependencyProperty Id for accessing the Property of UIToleranceControl called IsoToleranceAvailable.
        /// </summary>
        public static readonly DependencyProperty IsIsoToleranceAvailableProperty =
                DependencyProperty.Register(
                        nameof(IsIsoToleranceAvailable),
                        typeof(bool),
                        typeof(UIToleranceControl),
                        new FrameworkPropertyMetadata(
                                false,
                                FrameworkPropertyMetadataOptions.AffectsArrange,
                                null,
                                (d, _) => false));

        /// <summary>
        /// DependencyProperty Id for accessing the Property of UIToleranceControl called IsLowerToleranceReadOnly.
        /// </summary>
        public static readonly DependencyProperty IsLowerToleranceReadOnlyProperty =
                DependencyProperty.Register(
                        nameof(IsLowerToleranceReadOnly),
                        typeof(bool),
                        typeof(UIToleranceControl),
                        new FrameworkPropertyMetadata(
                                false,
                                FrameworkPropertyMetadataOptions.AffectsArrange,
                                (d, e) =>
                                {
                                    ((UIToleranceControl)d).OnIsLowerToleranceReadOnlyChanged((bool)e.NewValue);
                                },
                                (d, value) => ((UIToleranceControl)d).CoerceIsLowerToleranceReadOnly((bool)value)));

        /// <summary>
        /// DependencyProperty Id for accessing the Property of UIToleranceControl called IsoTolerance.
        /// </summary>
        public static readonly DependencyProperty IsoToleranceProperty =
                DependencyProperty.Register(
                        nameof(IsoTolerance),
                        typeof(string),
                        typeof(UIToleranceControl),
                        new FrameworkPropertyMetadata(
                                string.Empty,
                                FrameworkPropertyMetadataOptions.AffectsArrange,
                                (d, e) =>
                                {
                                    // The 'as' casts with null-conditional calls make the callback
                                    // do nothing if the object is not a UIToleranceControl;
                                    // non-string values arrive as null.
                                    var ctrl = d as UIToleranceControl;
                                    var oldVal = e.OldValue as string;
                                    var newVal = e.NewValue as string;
                                    ctrl?.OnIsoToleranceChanged(oldVal, newVal);

                                    // The event goes out after the virtual hook, so subclasses see
                                    // the change before bubbling listeners do.
                                    ctrl?.RaiseEvent(new RoutedPropertyChangedEventArgs<string>(oldVal, newVal, IsoToleranceChangedEvent));
                                },
                                (d, value) => ((UIToleranceControl)d).CoerceIsoTolerance((string)value)));

        /// <summary>
        /// Private key of the read-only IsSymmetric property; only this class can write it, through
        /// the private setter, and each change reaches OnIsSymmetricChanged to show or hide the
        /// common value box.
        /// </summary>
        private static readonly DependencyPropertyKey IsSymmetricPropertyKey =
                DependencyProperty.RegisterReadOnly(
                        nameof(IsSymmetric),
                        typeof(bool),
                        typeof(UIToleranceControl),
                        new PropertyMetadata(
                                false,
                                (d, e) =>
                                {
                                    ((UIToleranceControl)d).OnIsSymmetricChanged((bool)e.NewValue);
                                }));

        /// <summary>
        /// DependencyProperty Id for accessing the Property of UIToleranceControl called IsSymmetric.
        /// </summary>
        public static readonly DependencyProperty IsSymmetricProperty = IsSymmetricPropertyKey.DependencyProperty;

        /// <summary>
        /// DependencyProperty Id for accesing the Property of UIToleranceControl called IsUniliteral.
        /// </summary>
        public static readonly DependencyProperty IsUniliteralProperty =
                DependencyProperty.Register(
                        nameof(IsUniliteral),
                        typeof(bool),
                        typeof(UIToleranceControl),
                        new FrameworkPropertyMetadata(false, (d, e) => ((UIToleranceControl)d).OnIsUniliteralChanged((bool)e.NewValue)));

        /// <summary>
        /// DependencyProperty Id for accessing the Property of UIToleranceControl called IsUpperToleranceReadOnly.
        /// </summary>
        public static readonly DependencyProperty IsUpperToleranceReadOnlyProperty =
                DependencyProperty.Register(
                        nameof(IsUpperToleranceReadOnly),
                        typeof(bool),
                        typeof(UIToleranceControl),
                        new FrameworkPropertyMetadata(
                                false,
                                FrameworkPropertyMetadataOptions.AffectsArrange,
                                (d, e) =>
                                {
                                    ((UIToleranceControl)d).OnIsUpperToleranceReadOnlyChanged((bool)e.NewValue);
                                },
                                (d, value) => ((UIToleranceControl)d).CoerceIsUpperToleranceReadOnly((bool)value)));

        /// <summary>
        /// DependencyProperty Id for accesing the Property of UIToleranceControl called LowerTolerance.
        /// </summary>
        public static readonly DependencyProperty LowerToleranceProperty =
                DependencyProperty.Register(
                        nameof(LowerTolerance),
                        typeof(double?),
                        typeof(UIToleranceControl),
                        new FrameworkPropertyMetadata(
                                double.NaN,
                                FrameworkPropertyMetadataOptions.AffectsArrange
                                | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                (d, e) =>
                                {
                                    var ctrl = d as UIToleranceControl;
                                    // A null old or new value becomes NaN, so the handler and the
                                    // event arguments, which take plain doubles, always get a
                                    // number; NaN stands for an empty tolerance.
                                    var oldVal = ((double?)e.OldValue)??double.NaN;
                                    var newVal = ((double?)e.NewValue)??double.NaN;
                                    // The handler runs first and may mirror the value into
                                    // UpperTolerance when linked, so listeners receive
                                    // UpperToleranceChanged for the mirrored value before this
                                    // LowerToleranceChanged.
                                    ctrl?.OnLowerToleranceChanged(oldVal, newVal);

                                    ctrl?.RaiseEvent(
                                            new RoutedPropertyChangedEventArgs<double>
                                            (   oldVal,
                                                newVal,
                                                LowerToleranceChangedEvent));
                                },
                                (d, value) => ((UIToleranceControl)d).CoerceLowerTolerance((double?)value)));

        /// <summary>
        /// DependencyProperty Id for accessing the Property of UIToleranceControl called MaximumTolerance.
        /// </summary>
        public static readonly DependencyProperty MaximumToleranceProperty =
                DependencyProperty.Register(
                        nameof(MaximumTolerance),
                        typeof(double),
                        typeof(UIToleranceControl),
                        new FrameworkPropertyMetadata(
                                double.MaxValue,
                                FrameworkPropertyMetadataOptions.AffectsRender,
                                (d, e) =>
                                {
                                    ((UIToleranceControl)d).OnMaximumToleranceChanged((double)e.NewValue);
                                },
                                (d, value) => ((UIToleranceControl)d).CoerceMaximumTolerance((double)value)));

        /// <summary>
        /// DependencyProperty Id for accessing the Property of UIToleranceControl called MinimumTolerance.
        /// </summary>
        public static readonly DependencyProperty MinimumToleranceProperty =
                DependencyProperty.Register(
                        nameof(MinimumTolerance),
                        typeof(double),
                        typeof(UIToleranceControl),
                        new FrameworkPropertyMetadata(
                                double.MinValue,
                                FrameworkPropertyMetadataOptions.AffectsRender,
                                (d, e) =>
                                {
                                    ((UIToleranceControl)d).OnMinimumToleranceChanged((double)e.NewValue);
                                },
                                (d, value) => ((UIToleranceControl)d).CoerceMinimumTolerance((double)value)));

        /// <summary>
        /// DependencyProperty Id for accesing the Property of UIToleranceControl called Precision.
        /// </summary>
        public static readonly DependencyProperty PrecisionProperty =
                DependencyProperty.Register(
                        nameof(Precision),
                        typeof(byte),
                        typeof(UIToleranceControl),
                        new FrameworkPropertyMetadata(
                                (byte)4, // Highest available precision is 4.
                                (o, args) =>
                                {
                                    // The new value is read as a nullable byte; OnPrecisionChanged
                                    // falls back to the attached UINumericBox precision on this
                                    // control when it is null.
                                    var ctrl = o as UIToleranceControl;
                                    ctrl?.OnPrecisionChanged(args.NewValue as byte?);
                                }));

        /// <summary>
        /// DependencyProperty Id for accesing the Property of UIToleranceControl called RightLabel.
        /// </summary>
        public static readonly DependencyProperty RightLabelProperty =
                DependencyProperty.Register(
                        nameof(RightLabel),
                        typeof(object),
                        typeof(UIToleranceControl),
                        new FrameworkPropertyMetadata(
                                null,
                                FrameworkPropertyMetadataOptions.AffectsMeasure,
                                (d, e) =>
                                {
                                    var ctrl = d as UIToleranceControl;
                                    // A new right label reaches both boxes through their
                                    // RightLabel bindings; the common value box is refreshed here
                                    // because it copies the upper box's displayed label.
                                    ctrl?.UpdateCommonValueBox();
                                }));

        /// <summary>
        /// DependencyProperty Id for accessing the Property of UIToleranceControl called UpperTolerance.
        /// </summary>
        public static readonly DependencyProperty UpperToleranceProperty =
                DependencyProperty.Register(
                        nameof(UpperTolerance),
                        typeof(double?),
                        typeof(UIToleranceControl),
                        new FrameworkPropertyMetadata(
                                double.NaN,
                                FrameworkPropertyMetadataOptions.AffectsArrange
                                | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                (d, e) =>
                                {
                                   // Mirror of the LowerTolerance callback: nulls become NaN, the
                                   // handler runs, then UpperToleranceChanged bubbles.
                                   var ctrl = d as UIToleranceControl;
                                    var oldVal = ((double?)e.OldValue)??double.NaN;
                                    var newVal = ((double?)e.NewValue)??double.NaN;
                                    ctrl?.OnUpperToleranceChanged(oldVal, newVal);

                                    ctrl?.RaiseEvent(
                                            new RoutedPropertyChangedEventArgs<double>(
                                                    oldVal,
                                                    newVal,
                                                    UpperToleranceChangedEvent));
                                },
                                (d, value) => ((UIToleranceControl)d).CoerceUpperTolerance((double?)value)));

        /// <summary>
        /// DependencyProperty Id for accesing the Property of UIToleranceControl called IsLinked.
        /// </summary>
        public static readonly DependencyProperty IsLinkedProperty =
                DependencyProperty.Register(
                        nameof(IsLinked),
                        typeof(bool),
                        typeof(UIToleranceControl),
                        new FrameworkPropertyMetadata(
                                false,
                                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null,
                                (d, value) => ((UIToleranceControl)d).CoerceIsLinked((bool)value)));

        #endregion DPs

        #region CLR Props

        /// <summary>
        /// Gets or sets a value that indicates whether the brace lines ar visible or not.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets a value that indicates whether the brace lines ar visible or not.")]
        public bool IsBraceVisible
        {
            get => (bool)GetValue(IsBraceVisibleProperty);
            set => SetValue(IsBraceVisibleProperty, value);
        }

        /// <summary>
        /// Defines, if <see cref="Value"/> could be <seealso cref="double.NaN"/>.
        /// </summary>
        [Category("UI")]
        [Description("Defines, if 'Value' could be 'double.NaN'.")]
        public bool IsEmptyAllowed
        {
            get => (bool)GetValue(IsEmptyAllowedProperty);
            set => SetValue(IsEmptyAllowedProperty, value);
        }

        /// <summary>
        /// Gets or sets a value that indicates whether setting standardized ISO tolerance values
        /// by using <see cref="IsoTolerance"/> is available or not.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets a value that indicates whether setting standardized ISO tolerance values by using 'UIToleranceControl.IsoTolerance' is available or not.")]
        public bool IsIsoToleranceAvailable
        {
            // The property's coerce callback returns false for any value, so this getter reads
            // false whatever a caller sets.
            get => (bool)GetValue(IsIsoToleranceAvailableProperty);
            set => SetValue(IsIsoToleranceAvailableProperty, value);
        }

        /// <summary>
        /// Gets or sets a value that indicates whether <see cref="UIToleranceControl.LowerTolerance"/>
        /// is read-only or not.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets a value that indicates whether 'UIToleranceControl.LowerTolerance' is read-only or not.")]
        public bool IsLowerToleranceReadOnly
        {
            get => (bool)GetValue(IsLowerToleranceReadOnlyProperty);
            set => SetValue(IsLowerToleranceReadOnlyProperty, value);
        }

        /// <summary>
        /// Gets or sets a tolerance type standardized by ISO.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets a tolerance type standardized by ISO.")]
        public string IsoTolerance
        {
            get => (string)GetValue(IsoToleranceProperty);
            set => SetValue(IsoToleranceProperty, value);
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the control's values are symmetric or not.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets a value that indicates whether the control's values are symmetric or not.")]
        public bool IsSymmetric
        {
            // Written only from inside the class, whenever lower and upper become or stop being
            // negatives of each other; writing goes through the private key.
            get => (bool)GetValue(IsSymmetricProperty);
            private set => SetValue(IsSymmetricPropertyKey, value);
        }

        /// <summary>
        /// Gets or sets a value that indicates whether an uniliteral value is shown or not.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets a value that indicates whether an uniliteral value is shown or not.")]
        public bool IsUniliteral
        {
            get => (bool)GetValue(IsUniliteralProperty);
            // Callers cannot set it, because the setter throws NotSupportedException. The class
            // itself updates IsUniliteralProperty through UpdateBoundValue, true when the lower
            // bound is read-only and both LowerTolerance and MinimumTolerance are zero.
            set => throw new NotSupportedException("An attempt to modify read-only property IsUniliteral");
        }

        /// <summary>
        /// Gets or sets whether the tolerances are linked.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets whether the tolerances are linked.")]
        public bool IsLinked
        {
            // Two-way bound to the link toggle's IsChecked; while true, editing either bound
            // writes its negation into the other.
            get => (bool)GetValue(IsLinkedProperty);
            set => SetValue(IsLinkedProperty, value);
        }

        /// <summary>
        /// Gets or sets a value that indicates whether <see cref="UIToleranceControl.UpperTolerance"/>
        /// is read-only or not.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets a value that indicates whether 'UIToleranceControl.UpperTolerance' is read-only or not.")]
        public bool IsUpperToleranceReadOnly
        {
            get => (bool)GetValue(IsUpperToleranceReadOnlyProperty);
            set => SetValue(IsUpperToleranceReadOnlyProperty, value);
        }

        /// <summary>
        /// Gets or sets a value for the lower tolerance.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets a value for the lower tolerance.")]
        public double LowerTolerance
        {
            // The dependency property holds a double?; a null is read back as NaN, so callers see
            // NaN for an empty lower bound.
            get => ((double?)GetValue(LowerToleranceProperty)) ?? double.NaN;
            // Stores the value as double?, which runs CoerceLowerTolerance; before load and
            // templating the stored value stays unchanged and the argument is parked for later.
            set => SetValue(LowerToleranceProperty, value as double?);
        }

        /// <summary>
        /// Gets or sets the maximal possible value for <see cref="UIToleranceControl.UpperTolerance"/>
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets the maximal possible value for 'UIToleranceControl.UpperTolerance'")]
        public double MaximumTolerance
        {
            // Both boxes bind their Maximum to this; a NaN is coerced back to double.MaxValue.
            get => (double)GetValue(MaximumToleranceProperty);
            set => SetValue(MaximumToleranceProperty, value);
        }

        /// <summary>
        /// Gets or sets the minimal possible value for <see cref="UIToleranceControl.LowerTolerance"/>
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets the minimal possible value for 'UIToleranceControl.LowerTolerance'")]
        public double MinimumTolerance
        {
            // Both boxes bind their Minimum to this; a NaN is coerced back to double.MinValue.
            get => (double)GetValue(MinimumToleranceProperty);
            set => SetValue(MinimumToleranceProperty, value);
        }

        /// <summary>
        /// Defines precision of representation.
        /// </summary>
        [Category("UI")]
        [Description("Defines precision of representation.")]
        public byte Precision
        {
            // Defaults to 4; changes are pushed by OnPrecisionChanged as the attached UINumericBox
            // precision onto both boxes.
            get => (byte)GetValue(PrecisionProperty);
            set => SetValue(PrecisionProperty, value);
        }

        /// <summary>
        /// Defines generic right label.
        /// </summary>
        [Category("UI")]
        [Description("Defines generic right label.")]
        public object RightLabel
        {
            get => GetValue(RightLabelProperty);
            set => SetValue(RightLabelProperty, value);
        }

        /// <summary>
        /// Gets or sets a value for the upper tolerance.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets a value for the upper tolerance.")]
        public double UpperTolerance
        {
            // Same null-to-NaN reading as LowerTolerance, for the upper bound.
            get => ((double?)GetValue(UpperToleranceProperty)) ?? double.NaN;
            set => SetValue(UpperToleranceProperty, value as double?);
        }
        #endregion CLR Props

        #endregion Props

        #region Fields
        /// <summary>
        /// Automation ids given to the generated boxes and the link toggle; a box keeps any id it
        /// already carries.
        /// </summary>
        internal const string AUTOMATIONID_UPPER_TOLERANCE = nameof(UIToleranceControl) + "Upper";
        internal const string AUTOMATIONID_LOWER_TOLERANCE = nameof(UIToleranceControl) + "Lower";
        internal const string AUTOMATIONID_LINK_BTN = nameof(UIToleranceControl) + "LinkToggleButton";
        /// <summary>
        /// Template part names; the main panel, common value box and link toggle must all be
        /// present, or OnApplyTemplate throws.
        /// </summary>
        internal const string COMMON_VALUE_BOX_NAME = "PART_CommonValueBox";
        private const string _MAIN_PANEL_NAME = "PART_MainPanel";
        private const string _LINK_CONTROL_NAME = "PART_LinkControl";
        /// <summary>
        /// Prefix for the common box text in symmetric mode, e.g. "±0.050".
        /// </summary>
        private const string _SYMMETRIC_VALUE_SIGN = "±";

        /// <summary>
        /// Panel from the template that receives both generated boxes at child indices 0 and 1.
        /// </summary>
        private Panel _MainPanel;

        /// <summary>
        /// Upper and lower boxes created by MakeUtBox and MakeLtBox on each template application;
        /// null before that and between teardown and setup.
        /// </summary>
        private UINumericBox _UpperToleranceValueBox;
        private UINumericBox _LowerToleranceValueBox;
        /// <summary>
        /// Overlay text box, shown in place of the two boxes when the tolerance is symmetric or
        /// unilateral and neither box has keyboard focus.
        /// </summary>
        private UITextBox _CommonValueBox;
        private UIToggleButton _LinkControl;
        /// <summary>
        /// Icons looked up from resources; MouseEnter and MouseLeave swap between them to preview
        /// the state a click would give.
        /// </summary>
        private UIIcon _TolerancesLinkIcon;
        private UIIcon _TolerancesNoLinkIcon;

        /// <summary>
        /// Holds the IsIconHovered binding taken from the link toggle when it is checked or
        /// unchecked, so that the next MouseEnter can set it on the toggle again.
        /// </summary>
        private BindingBase _IsIconHoveredBinding;

        /// <summary>
        /// Watches the Precision of both boxes; filled by AttachNotifiers, disposed and emptied by
        /// OnUnloaded.
        /// </summary>
        private readonly IList<DependencyPropertyChangedNotifier<UINumericBox, byte>> _PrecisionNotifiers;

        /// <summary>
        /// Values parked by the coerce callbacks while the control is not yet loaded or templated;
        /// NaN and null mean nothing is pending. UpdateDeferredInitializedValues applies and resets
        /// them, the minimum and maximum to double.MinValue and double.MaxValue.
        /// </summary>
        private double _LowerToleranceDeferredInitialize = double.NaN;
        private double _UpperToleranceDeferredInitialize = double.NaN;
        private double _MinimumToleranceDeferredInitialize = double.NaN;
        private double _MaximumToleranceDeferredInitialize = double.NaN;
        /// <summary>
        /// Cleared at the start of OnApplyTemplate and set only at its end, so coerce callbacks
        /// during a template rebuild keep deferring.
        /// </summary>
        private bool _TemplateApplied;
        private bool? _IsLowerToleranceReadOnlyDeferredInitialize;
        private bool? _IsUpperToleranceReadOnlyDeferredInitialize;
        private bool? _IsLinkedDeferredInitialize;
        /// <summary>
        /// True while DataContext is null; suppresses the linked mirroring in both tolerance change
        /// handlers.
        /// </summary>
        private bool _LockLinkUpdate;
        #endregion Fields

        #region Ctors
        /// <summary>
        /// Ctor inits a new instance of the <see cref="UIToleranceControl"/> type
        /// with default values.
        /// </summary>
        public UIToleranceControl()
        {
            // Load and unload hooks handle deferred values and notifier lifetime; they run each
            // time the control enters or leaves the visual tree.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            _PrecisionNotifiers =
                    new List<DependencyPropertyChangedNotifier<UINumericBox, byte>>();
        }

        /// <summary>
        /// On each load: replays deferred values if the template is already in place, starts
        /// tracking DataContext for link locking, attaches precision notifiers that OnUnloaded may
        /// have released, and refreshes the common box.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // If the template is applied after this, OnApplyTemplate does the replay instead,
            // because IsLoaded is then true.
            if (_TemplateApplied) { UpdateDeferredInitializedValues(); }

            DataContextChanged += OnDataContextChanged;
            AttachNotifiers();
            UpdateCommonValueBox();
        }

        
        /// <summary>
        /// Handles the Unloaded event in order to dispose all the precision notifiers
        /// associated with this <see cref="UIToleranceControl"/>.
        /// </summary>
        /// <param name="sender"> Event Args. </param>
        /// <param name="routedEventArgs"> Event Args with parameters. </param>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Disposes each notifier before clearing, so the boxes' Precision changes stop
            // reaching this control; the empty list lets AttachNotifiers create new ones on the
            // next load.
            foreach (var notifier in _PrecisionNotifiers)
            {
                notifier.Dispose();
            }

            _PrecisionNotifiers.Clear();

            // Paired with the subscription made in OnLoaded.
            DataContextChanged -= OnDataContextChanged;
        }

        /// <summary>
        /// Dispose <see cref="UIToleranceControl"/> instance.
        /// </summary>
        public void Dispose()
        {
            // The teardown is marshalled onto the control's dispatcher and runs there
            // synchronously before Dispose returns.
            if (Dispatcher == null)
                return;

            Dispatcher.Invoke(
                    () =>
                    {
                        // Detaching Unloaded first means a later unload does not repeat the
                        // teardown; routedEventArgs is null in this call, so overrides of
                        // OnUnloaded must allow null.
                        Unloaded -= OnUnloaded;
                        OnUnloaded(this, null);
                    });
        }

        /// <summary>
        /// Disposes the <see cref="_LowerToleranceValueBox"/> instance.
        /// </summary>
        private void DisposeLtBox()
        {
            // Nothing to tear down before the first template application.
            if (_LowerToleranceValueBox == null) { return; }

            // Clears the bindings to this control's tolerance, range and read-only properties and
            // drops both event handlers, so the old box no longer writes into or reacts to this
            // control.
            BindingOperations.ClearBinding(_LowerToleranceValueBox, UIRange.ValueProperty);
            BindingOperations.ClearBinding(_LowerToleranceValueBox, UIRange.MinimumProperty);
            BindingOperations.ClearBinding(_LowerToleranceValueBox, UIRange.MaximumProperty);
            BindingOperations.ClearBinding(_LowerToleranceValueBox, UINumericBox.IsReadOnlyProperty);
            _LowerToleranceValueBox.SymmetricValueInput -= OnLtBoxOnSymmetricValueInput;
            _LowerToleranceValueBox.IsKeyboardFocusWithinChanged -= OnIsKeyboardFocusWithinChanged;
            _LowerToleranceValueBox = null;
        }

        /// <summary>
        /// Disposes the <see cref="_UpperToleranceValueBox"/> instance.
        /// </summary>
        private void DisposeUtBox()
        {
            // Same teardown as DisposeLtBox, for the upper box.
            if (_UpperToleranceValueBox == null) { return; }

            BindingOperations.ClearBinding(_UpperToleranceValueBox, UIRange.ValueProperty);
            BindingOperations.ClearBinding(_UpperToleranceValueBox, UIRange.MinimumProperty);
            BindingOperations.ClearBinding(_UpperToleranceValueBox, UIRange.MaximumProperty);
            BindingOperations.ClearBinding(_UpperToleranceValueBox, UINumericBox.IsReadOnlyProperty);
            _UpperToleranceValueBox.SymmetricValueInput -= OnUtBoxOnSymmetricValueInput;
            _UpperToleranceValueBox.IsKeyboardFocusWithinChanged -= OnIsKeyboardFocusWithinChanged;
            _UpperToleranceValueBox = null;
        }

        /// <summary>
        /// Disposes the <see cref="_LinkControl"/> instance.
        /// </summary>
        private void DisposeLinkControl()
        {
            if (_LinkControl == null) { return; }

            // Drops the two-way IsChecked binding to IsLinked and the handlers, so the discarded
            // toggle no longer changes IsLinked.
            BindingOperations.ClearBinding(_LinkControl, ToggleButton.IsCheckedProperty);
            _LinkControl.MouseEnter -= OnLinkIconMouseEnter;
            _LinkControl.Checked -= OnLinkIconChecked;
            _LinkControl.Unchecked -= OnLinkIconUnchecked;
            _LinkControl = null;
        }

        /// <summary>
        /// Builds the visual tree from the template and wires up the template parts
        /// and the tolerance value boxes.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Cleared first so that tolerance values set while parts are rebuilt are parked by the
            // coerce callbacks instead of reaching boxes that are being replaced.
            _TemplateApplied = false;

            // Each template application creates fresh boxes, so the old boxes and toggle are
            // unhooked first.
            DisposeLtBox();
            DisposeUtBox();
            DisposeLinkControl();

            _CommonValueBox = null;
            _MainPanel = null;

            base.OnApplyTemplate();
            ApplyTemplate();

            _MainPanel = GetTemplateChild(_MAIN_PANEL_NAME) as Panel;
            // Each required part is checked; a missing or wrongly typed part raises the exception
            // built by UIExceptions.
            if (_MainPanel == null)
                throw UIExceptions.ThrowUITemplateKeyException(_MAIN_PANEL_NAME, typeof(Panel), null);
            _CommonValueBox = GetTemplateChild(COMMON_VALUE_BOX_NAME) as UITextBox;
            if (_CommonValueBox == null)
                throw UIExceptions.ThrowUITemplateKeyException(COMMON_VALUE_BOX_NAME, typeof(TextBox), null);
            _LinkControl = GetTemplateChild(_LINK_CONTROL_NAME) as UIToggleButton;
            if (_LinkControl == null)
                throw UIExceptions.ThrowUITemplateKeyException(_LINK_CONTROL_NAME, typeof(ToggleButton), null);

            // FindResource throws if either key is missing; a resource that is not a UIIcon gives
            // null.
            _TolerancesLinkIcon = FindResource("TolerancesLink") as UIIcon;
            _TolerancesNoLinkIcon = FindResource("TolerancesNoLink") as UIIcon;

            // The tooltip starts in symmetric form; UpdateCommonValueBox switches it to the
            // unilateral text when needed.
            _CommonValueBox.IsUpdateValidationOnLoad = false;
            _CommonValueBox.ToolTip = SymmetricTooltip;

            // Boxes are created and bound here; inserting the upper box at index 0 and the lower
            // at index 1 puts them ahead of the template's own children in the panel.
            SetupLtBox();
            SetupUtBox();

            _MainPanel.Children.Insert(0, _UpperToleranceValueBox);
            _MainPanel.Children.Insert(1, _LowerToleranceValueBox);

            // Hooked after the boxes exist: if IsLinked is already true, binding IsChecked raises
            // Checked at once, and OnLinkIconChecked subscribes to both boxes.
            SetupLinkControl();

            // Attaches notifiers when the template is applied after load; if the list already
            // holds notifiers, the call does nothing.
            AttachNotifiers();
            // Refreshes the common box once for the new boxes' current precision.
            OnBoxPrecisionChanged();

            // Apply Precision if necessary.
            if (Precision != 4)
                OnPrecisionChanged(Precision);

            // From here coerce callbacks apply values directly, provided the control is loaded.
            _TemplateApplied = true;

            // When the template arrives after Loaded, the deferred values are replayed now;
            // otherwise OnLoaded does it.
            if (IsLoaded)
                UpdateDeferredInitializedValues();
        }

        /// <summary>
        /// Virtual factory method for <see cref="_LowerToleranceValueBox"/>.
        /// </summary>
        /// <returns> Ready to use instance. </returns>
        protected virtual UINumericBox MakeLtBox()
        {
            // Subclasses can override to supply a derived numeric box; the returned box is styled,
            // labelled and bound by SetupLtBox.
            return new UINumericBox();
        }

        /// <summary>
        /// Virtual factory method for <see cref="_UpperToleranceValueBox"/>.
        /// </summary>
        /// <returns> Ready to use instance. </returns>
        protected virtual UINumericBox MakeUtBox()
        {
            // Override point for the upper box; SetupUtBox styles, labels and binds whatever is
            // returned.
            return new UINumericBox();
        }
        #endregion Ctors

        #region Methods
        /// <summary>
        /// Overrides the <see cref="UIElement.MouseDown"/> method to react on the
        /// click for selecting a numeric box.
        /// </summary>
        /// <param name="e"> Event Args with parameters. </param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // A click chooses which box gets focus only while the overlay common box stands in for
            // both boxes.
            if (IsSymmetric || IsUniliteral)
            {
                // Clicks below half the control's height go to the lower box, others to the upper;
                // e.g. ActualHeight 40 and a click at Y 30 focuses the lower box. In unilateral
                // mode the upper box always gets focus.
                if (e.GetPosition(this).Y > ActualHeight / 2
                        && !IsUniliteral)
                    _LowerToleranceValueBox.Focus();
                else
                    _UpperToleranceValueBox.Focus();

                // Marks the click handled, so the mouse-down routing stops here.
                e.Handled = true;
            }
        }

        /// <summary>
        /// This method is called before <see cref="IsKeyboardFocusWithinProperty"/>
        /// is changed.
        /// </summary>
        /// <param name="e"> Event args. </param>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            // Focus entering the control hides the common box; focus leaving allows it again,
            // subject to the checks in ShowOrHideCommonValueBox.
            ShowOrHideCommonValueBox(!(bool)e.NewValue);
        }

        /// <summary>
        /// Reacts on property changes for <see cref="LowerTolerance"/>.
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value</param>
        protected virtual void OnLowerToleranceChanged(double oldValue, double newValue)
        {
            // Mirrors the new lower value into the upper one as its negation. E.g. lower -0.2 sets
            // upper 0.2; the upper handler then sets lower to -0.2, equal to the current value, so
            // WPF raises no further change and the loop ends.
            if (IsLinked && !_LockLinkUpdate)
            {
                SetValue(UpperToleranceProperty, -newValue);
                UpdateCommonValueBox();
            }

            // Symmetric means lower equals minus upper within double.Epsilon; e.g. -0.05 and 0.05
            // give a difference of 0 and count as symmetric, while NaN on either side never does.
            IsSymmetric = Math.Abs(newValue - -UpperTolerance) < double.Epsilon;
            // Otherwise the unilateral flag is recomputed: true only when the lower bound is
            // read-only and both MinimumTolerance and the new lower value are zero.
            if (IsSymmetric)
                UpdateCommonValueBox();
            else
                this.UpdateBoundValue(IsUniliteralProperty, IsLowerToleranceReadOnly
                                                            && Math.Abs(MinimumTolerance) < double.Epsilon
                                                            && Math.Abs(newValue) < double.Epsilon);
        }

        /// <summary>
        /// Reacts on property changes for <see cref="UpperTolerance"/>.
        /// </summary>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value</param>
        protected virtual void OnUpperToleranceChanged(double oldValue, double newValue)
        {
            // Same mirroring as OnLowerToleranceChanged in the other direction, gated by IsLinked
            // and the DataContext lock.
            if (IsLinked && !_LockLinkUpdate)
            {
                SetValue(LowerToleranceProperty, -newValue);
                UpdateCommonValueBox();
            }

            // Unlike the lower handler, this one does not recompute IsUniliteral; it only
            // refreshes the common box when either overlay mode is active.
            IsSymmetric = Math.Abs(newValue - -LowerTolerance) < double.Epsilon;
            if (IsSymmetric || IsUniliteral)
                UpdateCommonValueBox();
        }

        /// <summary>
        /// Coerces <see cref="IsoTolerance"/>
        /// </summary>
        /// <param name="newValue"> Value to coerce. </param>
        /// <returns> The coerced value. </returns>
        protected virtual string CoerceIsoTolerance(string newValue)
        {
            // Virtual hook; the base passes the value through unchanged.
            return newValue;
        }

        /// <summary>
        /// Override to react on change of <see cref="IsoTolerance"/>
        /// </summary>
        /// <param name="oldValue"> Old value. </param>
        /// <param name="newValue"> New value. </param>
        protected virtual void OnIsoToleranceChanged(string oldValue, string newValue)
        {
        }

        /// <summary>
        /// Attaches the handlers to notifiers.
        /// </summary>
        private void AttachNotifiers()
        {
            // Runs once until OnUnloaded empties the list, and only after both boxes exist.
            if (_PrecisionNotifiers.Count != 0 || _UpperToleranceValueBox == null || _LowerToleranceValueBox == null)
                return;

            // Each notifier watches one box's Precision property; both handlers call
            // OnBoxPrecisionChanged, so a precision change on either box rewrites the common box
            // text with the new number of decimals.
            var ltValuePropNotifier =
                    new DependencyPropertyChangedNotifier<UINumericBox, byte>
                    (_UpperToleranceValueBox, UINumericBox.PrecisionProperty);
            var rtValuePropNotifier =
                    new DependencyPropertyChangedNotifier<UINumericBox, byte>
                    (_LowerToleranceValueBox, UINumericBox.PrecisionProperty);

            ltValuePropNotifier.ValueChanged +=
                    (o, args) =>
                    {
                        if (o is DependencyPropertyChangedNotifier<UINumericBox, byte>)
                            OnBoxPrecisionChanged();
                    };

            rtValuePropNotifier.ValueChanged +=
                    (o, args) =>
                    {
                        if (o is DependencyPropertyChangedNotifier<UINumericBox, byte>)
                            OnBoxPrecisionChanged();
                    };

            // Stored so OnUnloaded can dispose them.
            _PrecisionNotifiers.Add(ltValuePropNotifier);
            _PrecisionNotifiers.Add(rtValuePropNotifier);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Link mirroring is locked while the control has no DataContext and unlocked as soon
            // as a non-null one is set.
            _LockLinkUpdate = e.NewValue == null;
        }

        private void OnLinkIconMouseEnter(object sender, MouseEventArgs e)
        {
            // Puts back the IsIconHovered binding saved when the toggle was last checked or
            // unchecked, then forgets it.
            if (_IsIconHoveredBinding != null)
            {
                _LinkControl.SetBinding(UIIconControl.IsIconHoveredProperty, _IsIconHoveredBinding);
                _IsIconHoveredBinding = null;
            }

            // While hovered, the icon shows the opposite of the current link state as a preview of
            // a click; MouseLeave is subscribed once per entry.
            _LinkControl.Icon = IsLinked ? _TolerancesNoLinkIcon : _TolerancesLinkIcon;
            _LinkControl.MouseLeave += OnLinkIconMouseLeave;
        }

        private void OnLinkIconMouseLeave(object sender, MouseEventArgs e)
        {
            // Restores the icon matching IsLinked and unsubscribes, so each MouseEnter adds one
            // handler and each leave removes it.
            _LinkControl.Icon = IsLinked ? _TolerancesLinkIcon : _TolerancesNoLinkIcon;
            _LinkControl.MouseLeave -= OnLinkIconMouseLeave;
        }

        private void OnLinkIconChecked(object sender, RoutedEventArgs e)
        {
            // While linked, both boxes filter typed characters: the upper box accepts no minus
            // sign and the lower box no plus sign, matching the sign limits in the coerce
            // callbacks.
            _LowerToleranceValueBox.PreviewTextInput += LowerToleranceValueBoxOnPreviewTextInput;
            _UpperToleranceValueBox.PreviewTextInput += UpperToleranceValueBoxOnPreviewTextInput;

            _LinkControl.Icon = _TolerancesLinkIcon;

            // The hover binding is saved once, before the property is set to false below;
            // OnLinkIconMouseEnter hands it back.
            if (_IsIconHoveredBinding == null)
            {
                _IsIconHoveredBinding = BindingOperations.GetBinding(_LinkControl, UIIconControl.IsIconHoveredProperty);
            }

            UIIconControl.SetIsIconHovered(_LinkControl, false);

            // Drops any MouseLeave handler left from the last MouseEnter, since the icon has just
            // been set for the new state.
            _LinkControl.MouseLeave -= OnLinkIconMouseLeave;
        }

        private void OnLinkIconUnchecked(object sender, RoutedEventArgs e)
        {
            // Removes the character filters added in OnLinkIconChecked; the rest matches that
            // handler, with the unlinked icon.
            _LowerToleranceValueBox.PreviewTextInput -= LowerToleranceValueBoxOnPreviewTextInput;
            _UpperToleranceValueBox.PreviewTextInput -= UpperToleranceValueBoxOnPreviewTextInput;

            _LinkControl.Icon = _TolerancesNoLinkIcon;

            if (_IsIconHoveredBinding == null)
            {
                _IsIconHoveredBinding = BindingOperations.GetBinding(_LinkControl, UIIconControl.IsIconHoveredProperty);
            }

            UIIconControl.SetIsIconHovered(_LinkControl, false);

            _LinkControl.MouseLeave -= OnLinkIconMouseLeave;
        }

        private void UpperToleranceValueBoxOnPreviewTextInput(object o, TextCompositionEventArgs e)
        {
            // Allowed characters for the upper box are digits, the exponent letters and '+'; e.g.
            // typing "-" is rejected, while "1e3" passes.
            var availableCharsList = "0123456789Ee+";

            // Decimal separators, both the current culture's and the invariant '.', are allowed
            // only when the precision attached to this control is above zero.
            if (UINumericBox.GetPrecision(this) > 0)
                availableCharsList += CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator +
                                      CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;

            // Input is blocked if any typed character is outside the list; setting Handled stops
            // it from reaching the box.
            if (e.Text.Except(availableCharsList).Any())
				e.Handled = true;
        }

        private void LowerToleranceValueBoxOnPreviewTextInput(object o, TextCompositionEventArgs e)
        {
            // Same filter for the lower box, with '-' in place of '+'.
            var availableCharsList = "0123456789Ee-";

            if (UINumericBox.GetPrecision(this) > 0)
                availableCharsList += CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator +
                                      CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;

            if (e.Text.Except(availableCharsList).Any())
				e.Handled = true;
        }

        private void OnIsKeyboardFocusWithinChanged(object sender,
                                                    DependencyPropertyChangedEventArgs e)
        {
            // Raises a focused box above its sibling (ZIndex 1 over 0); the common box gets 2
            // while focus is within a box and 3 when focus leaves it.
            var ctrl = sender as UINumericBox;
            if (ctrl != null)
                Panel.SetZIndex(ctrl, (bool)e.NewValue ? 1 : 0);
            Panel.SetZIndex(_CommonValueBox, (bool)e.NewValue ? 2 : 3);
        }

        private void OnLtBoxOnSymmetricValueInput(object sender, SymmetricModeEventArgs e)
        {
            // A symmetric value entered in the lower box is written to the upper bound unless that
            // bound is read-only; the lower box's own value is not changed here.
            if (!IsUpperToleranceReadOnly)
                this.UpdateBoundValue(UpperToleranceProperty, e.SymmetricValue);

            // Re-enables the common box; its visibility is still managed by
            // ShowOrHideCommonValueBox.
            _CommonValueBox.IsEnabled = true;
        }

        private void OnUtBoxOnSymmetricValueInput(object sender, SymmetricModeEventArgs e)
        {
            if (!IsLowerToleranceReadOnly)
                this.UpdateBoundValue(LowerToleranceProperty, e.SymmetricValue);

            _CommonValueBox.IsEnabled = true;
        }

        private void UpdateCommonValueBox()
        {
            // Before load there is nothing to show; OnLoaded calls this once the control is
            // loaded.
            if (!IsLoaded)
                return;

            // Queued on the dispatcher, so the text is built from the upper box's DisplayValue
            // when the queued work runs, not at call time; several calls in a row queue several
            // refreshes.
            Dispatcher?.InvokeAsync(
                    () =>
                    {
                        if (_CommonValueBox != null)
                        {
                            // Unilateral: the signed upper value with Precision decimals, e.g.
                            // DisplayValue 0.05 at precision 3 gives "0.050".
                            if (IsUniliteral)
                            {
                                _CommonValueBox.Text =
                                        (_UpperToleranceValueBox.DisplayValue.ToString(
                                                 "F" + _UpperToleranceValueBox.Precision))??"";
                                _CommonValueBox.ToolTip = UnilateralTooltip;
                            }
                            else
                            {
                                // Symmetric: the sign prefix plus the absolute upper value, e.g.
                                // 0.05 at precision 3 gives "±0.050"; only the upper box is read,
                                // since symmetry makes the lower value its negation.
                                _CommonValueBox.Text =
                                        _SYMMETRIC_VALUE_SIGN
                                        + Math.Abs(_UpperToleranceValueBox.DisplayValue)
                                              .ToString("F" + _UpperToleranceValueBox.Precision);
                                _CommonValueBox.ToolTip = SymmetricTooltip;
                            }

                            // Copies the upper box's displayed right label, so the overlay shows
                            // the same label as the boxes.
                            _CommonValueBox.RightLabel = _UpperToleranceValueBox.DisplayRightLabel;
                        }
                    });
        }
        #region Setup methods
        private void SetupUtBox()
        {
            // Created through the virtual factory, then given the style keyed
            // UIToleranceControlUpperNumericBoxStyle if that resource exists; otherwise the box
            // keeps its own default style.
            _UpperToleranceValueBox = MakeUtBox();
            if (TryFindResource("UIToleranceControlUpperNumericBoxStyle") is Style style)
                _UpperToleranceValueBox.Style = style;

            _UpperToleranceValueBox.EmptyLabel = UtEmptyLabel;
            _UpperToleranceValueBox.ToolTip = UtTooltip;
            // The upper box uses UpperPositive symmetric mode, the lower box LowerNegative.
            _UpperToleranceValueBox.SymmetricMode =
                    EUINumericBoxSymmetricMode.UpperPositive;
            _UpperToleranceValueBox.SymmetricValueInput += OnUtBoxOnSymmetricValueInput;
            _UpperToleranceValueBox.IsKeyboardFocusWithinChanged += OnIsKeyboardFocusWithinChanged;

            // The bindings use this control as source, so value, range, read-only state and label
            // follow its dependency properties; both boxes share MinimumTolerance and
            // MaximumTolerance as their range.
            _UpperToleranceValueBox.SetBinding(
                    UIRange.ValueProperty,
                    new Binding{Source = this, Path = new PropertyPath(UpperToleranceProperty)});
            _UpperToleranceValueBox.SetBinding(
                    UIRange.MinimumProperty,
                    new Binding{Source = this, Path = new PropertyPath(MinimumToleranceProperty)});
            _UpperToleranceValueBox.SetBinding(
                    UIRange.MaximumProperty,
                    new Binding{Source = this, Path = new PropertyPath(MaximumToleranceProperty)});
            _UpperToleranceValueBox.SetBinding(
                    UINumericBox.IsReadOnlyProperty,
                    new Binding
                    {
                        Source = this,
                        Path = new PropertyPath(IsUpperToleranceReadOnlyProperty)
                    });

            _UpperToleranceValueBox.SetBinding(
                    UINumericBox.RightLabelProperty,
                    new Binding
                    {
                        Source = this,
                        Path = new PropertyPath(RightLabelProperty)
                    });

            // Row 0, column 1 for the upper box; these attached positions take effect when the
            // main panel is a Grid.
            Grid.SetColumn(_UpperToleranceValueBox, 1);

            // Sets the default automation id only when the style or factory has not already given
            // one.
            if (string.IsNullOrEmpty(AutomationProperties.GetAutomationId(_UpperToleranceValueBox)))
                AutomationProperties.SetAutomationId(_UpperToleranceValueBox, AUTOMATIONID_UPPER_TOLERANCE);
        }

        private void SetupLtBox()
        {
            // Built like the upper box, but with the lower style key, lower labels, LowerNegative
            // mode and the lower-tolerance bindings.
            _LowerToleranceValueBox = MakeLtBox();
            if (TryFindResource("UIToleranceControlLowerNumericBoxStyle") is Style style)
                _LowerToleranceValueBox.Style = style;
            _LowerToleranceValueBox.EmptyLabel = LtEmptyLabel;
            _LowerToleranceValueBox.ToolTip = LtTooltip;
            _LowerToleranceValueBox.SymmetricMode = EUINumericBoxSymmetricMode.LowerNegative;
            _LowerToleranceValueBox.SymmetricValueInput += OnLtBoxOnSymmetricValueInput;
            _LowerToleranceValueBox.IsKeyboardFocusWithinChanged += OnIsKeyboardFocusWithinChanged;

            _LowerToleranceValueBox.SetBinding(
                    UIRange.ValueProperty,
                    new Binding
                    {
                        Source = this,
                        Path = new PropertyPath(LowerToleranceProperty)
                    });
            _LowerToleranceValueBox.SetBinding(
                    UIRange.MinimumProperty,
                    new Binding{Source = this, Path = new PropertyPath(MinimumToleranceProperty)});
            _LowerToleranceValueBox.SetBinding(
                    UIRange.MaximumProperty,
                    new Binding{Source = this, Path = new PropertyPath(MaximumToleranceProperty)});
            _LowerToleranceValueBox.SetBinding(
                    UINumericBox.IsReadOnlyProperty,
                    new Binding
                    {
                        Source = this,
                        Path = new PropertyPath(IsLowerToleranceReadOnlyProperty)
                    });

            _LowerToleranceValueBox.SetBinding(
                    UINumericBox.RightLabelProperty,
                    new Binding
                    {
                        Source = this,
                        Path = new PropertyPath(RightLabelProperty)
                    });

            // Row 1 places it below the upper box in the same column.
            Grid.SetRow(_LowerToleranceValueBox, 1);
            Grid.SetColumn(_LowerToleranceValueBox, 1);

            if (string.IsNullOrEmpty(AutomationProperties.GetAutomationId(_LowerToleranceValueBox)))
                AutomationProperties.SetAutomationId(_LowerToleranceValueBox, AUTOMATIONID_LOWER_TOLERANCE);
        }

        private void SetupLinkControl()
        {
            // The automation id is set unconditionally here, unlike on the boxes.
            AutomationProperties.SetAutomationId(_LinkControl, AUTOMATIONID_LINK_BTN);
            _LinkControl.MouseEnter += OnLinkIconMouseEnter;
            _LinkControl.Checked += OnLinkIconChecked;
            _LinkControl.Unchecked += OnLinkIconUnchecked;

            // Two-way binding: toggling changes IsLinked, and IsLinked drives IsChecked, whose
            // changes raise Checked or Unchecked and so switch the character filters and icon.
            _LinkControl.SetBinding(
                    ToggleButton.IsCheckedProperty,
                    new Binding("IsLinked"){Source = this, Mode = BindingMode.TwoWay});
        }
        #endregion Setup methods

        #region Callbacks
        private void UpdateDeferredInitializedValues()
        {
            // A deferred lower value is applied when the current value is NaN or differs by more
            // than double.Epsilon. A NaN deferral fails both tests, because every comparison with
            // NaN is false, so it never overwrites. E.g. deferred -0.1 with current NaN is applied
            // and the field reset to NaN.
            if ((!double.IsNaN(_LowerToleranceDeferredInitialize)
                 && double.IsNaN(LowerTolerance))
                || Math.Abs(LowerTolerance - _LowerToleranceDeferredInitialize) > double.Epsilon)
            {
                this.UpdateBoundValue(LowerToleranceProperty, _LowerToleranceDeferredInitialize);
                _LowerToleranceDeferredInitialize = double.NaN;
            }

            // Same rules for the upper value.
            if ((!double.IsNaN(_UpperToleranceDeferredInitialize)
                 && double.IsNaN(UpperTolerance))
                || Math.Abs(UpperTolerance - _UpperToleranceDeferredInitialize) > double.Epsilon)
            {
                this.UpdateBoundValue(UpperToleranceProperty, _UpperToleranceDeferredInitialize);
                _UpperToleranceDeferredInitialize = double.NaN;
            }

            // The minimum is applied only when a deferred value above double.MinValue is pending
            // and differs; afterwards the field is reset to double.MinValue, which the test treats
            // as nothing pending. The initial NaN also fails the test.
            if ((_MinimumToleranceDeferredInitialize > double.MinValue)
                && Math.Abs(MinimumTolerance - _MinimumToleranceDeferredInitialize) > double.Epsilon)
            {
                this.UpdateBoundValue(MinimumToleranceProperty, _MinimumToleranceDeferredInitialize);
                _MinimumToleranceDeferredInitialize = double.MinValue;
            }

            // Mirror of the minimum case, with double.MaxValue as the empty marker.
            if ((_MaximumToleranceDeferredInitialize < double.MaxValue)
                && Math.Abs(MaximumTolerance - _MaximumToleranceDeferredInitialize) > double.Epsilon)
            {
                this.UpdateBoundValue(MaximumToleranceProperty, _MaximumToleranceDeferredInitialize);
                _MaximumToleranceDeferredInitialize = double.MaxValue;
            }

            // Only a pending true that differs from the current value is replayed; a pending false
            // is not applied.
            if ((_IsLowerToleranceReadOnlyDeferredInitialize != null
                 && _IsLowerToleranceReadOnlyDeferredInitialize.Value
                 && IsLowerToleranceReadOnly != _IsLowerToleranceReadOnlyDeferredInitialize))
            {
                this.UpdateBoundValue(
                        IsLowerToleranceReadOnlyProperty,
                        _IsLowerToleranceReadOnlyDeferredInitialize);
                _IsLowerToleranceReadOnlyDeferredInitialize = null;
            }

            // Same rule for the upper read-only flag.
            if ((_IsUpperToleranceReadOnlyDeferredInitialize != null
                 && _IsUpperToleranceReadOnlyDeferredInitialize.Value
                 && IsUpperToleranceReadOnly != _IsUpperToleranceReadOnlyDeferredInitialize))
            {
                this.UpdateBoundValue(
                        IsUpperToleranceReadOnlyProperty,
                        _IsUpperToleranceReadOnlyDeferredInitialize);
                _IsUpperToleranceReadOnlyDeferredInitialize = null;
            }

            // Same rule for IsLinked: only a pending true is replayed.
            if (_IsLinkedDeferredInitialize == true && IsLinked != _IsLinkedDeferredInitialize)
            {
                this.UpdateBoundValue(
                        IsLinkedProperty,
                        _IsLinkedDeferredInitialize);
                _IsLinkedDeferredInitialize = null;
            }
            // Shows the common box if the replayed values left the tolerance symmetric or
            // unilateral.
            ShowOrHideCommonValueBox(IsSymmetric || IsUniliteral);
        }

        private void ShowOrHideCommonValueBox(bool showBox = true)
        {
            // Both boxes must exist, because their focus state is read below.
            if (_LowerToleranceValueBox == null || _UpperToleranceValueBox == null)
                return;

            // Method sometimes gets called before OnApplyTemplate executed
            var show = showBox && (IsSymmetric || IsUniliteral)
                               && (!_LowerToleranceValueBox.IsKeyboardFocusWithin)
                               && (!_UpperToleranceValueBox.IsKeyboardFocusWithin);

            // Without the overlay part there is nothing to switch.
            if (_CommonValueBox == null)
                return;

            // Disabled while hidden, so it takes no input or focus; it is shown only in symmetric
            // or unilateral mode with neither box focused.
            _CommonValueBox.IsEnabled = show;
            _CommonValueBox.Visibility = show
                                             ? Visibility.Visible
                                             : Visibility.Collapsed;
        }

        /// <summary>
        /// Null passes through. Before load and templating the value is parked, IsSymmetric is
        /// estimated from the parked upper value, and the current value is returned, so the
        /// property does not change yet.
        /// </summary>
        private double? CoerceLowerTolerance(double? newValue)
        {
            if (newValue != null)
            {
                var coercedValue = (double)newValue;

                if (!IsLoaded || !_TemplateApplied)
                {
                    _LowerToleranceDeferredInitialize = coercedValue;
                    // E.g. a parked lower of -0.1 and a parked upper of 0.1 mark the control
                    // symmetric before anything is shown.
                    IsSymmetric = Math.Abs(coercedValue - -_UpperToleranceDeferredInitialize)
                                  < double.Epsilon;
                    return LowerTolerance;
                }

                // Each clamp tests the incoming value: below MinimumTolerance gives the minimum,
                // above UpperTolerance gives the upper value, and while linked anything above zero
                // gives 0. E.g. with min -1 and upper 0.5, -3 becomes -1 and 0.8 becomes 0.5, or 0
                // if linked, since the last matching test wins.
                if (coercedValue < MinimumTolerance)
                {
                    newValue = MinimumTolerance;
                    // Each clamp queues a common box refresh, because the shown value may no
                    // longer match what was entered.
                    UpdateCommonValueBox();
                }

                if (coercedValue > UpperTolerance)
                {
                    newValue = UpperTolerance;
                    UpdateCommonValueBox();
                }

                if (IsLinked && coercedValue > 0)
                {
                    newValue = 0;
                    UpdateCommonValueBox();
                }
            }

            return newValue;
        }

        /// <summary>
        /// Same pattern as CoerceLowerTolerance, with the bounds reversed.
        /// </summary>
        private double? CoerceUpperTolerance(double? newValue)
        {
            if (newValue != null)
            {
                var coercedValue = (double)newValue;

                if (!IsLoaded || !_TemplateApplied)
                {
                    _UpperToleranceDeferredInitialize = coercedValue;
                    IsSymmetric = Math.Abs(coercedValue - -_LowerToleranceDeferredInitialize)
                                  < double.Epsilon;
                    return UpperTolerance;
                }

                // Above MaximumTolerance gives the maximum, below LowerTolerance gives the lower
                // value, and while linked a negative gives 0. E.g. with max 1 and lower -0.5, 2
                // becomes 1 and -0.8 becomes -0.5, or 0 if linked. A NaN lower or maximum makes
                // its comparison false and skips that clamp.
                if (coercedValue > MaximumTolerance)
                {
                    newValue = MaximumTolerance;
                    UpdateCommonValueBox();
                }

                if (coercedValue < LowerTolerance)
                {
                    newValue = LowerTolerance;
                    UpdateCommonValueBox();
                }

                if (IsLinked && coercedValue < 0)
                {
                    newValue = 0;
                    UpdateCommonValueBox();
                }
            }

            return newValue;
        }

        /// <summary>
        /// Before load and templating the new minimum is parked and the current one is kept.
        /// </summary>
        private double CoerceMinimumTolerance(double newValue)
        {
            if (!IsLoaded || !_TemplateApplied)
            {
                _MinimumToleranceDeferredInitialize = newValue;
                newValue = MinimumTolerance;
            }

            // NaN falls back to the registered default double.MinValue; double.Equals treats NaN
            // as equal to NaN, so this test matches where == would not.
            if (newValue.Equals(double.NaN))
                return (double)MinimumToleranceProperty.DefaultMetadata.DefaultValue;

            return newValue;
        }

        /// <summary>
        /// Same pattern for the maximum, with double.MaxValue as the NaN fallback.
        /// </summary>
        private double CoerceMaximumTolerance(double newValue)
        {
            if (!IsLoaded || !_TemplateApplied)
            {
                _MaximumToleranceDeferredInitialize = newValue;
                newValue = MaximumTolerance;
            }

            if (newValue.Equals(double.NaN))
                return (double)MaximumToleranceProperty.DefaultMetadata.DefaultValue;

            return newValue;
        }

        /// <summary>
        /// Besides parking the value before load, recomputes IsUniliteral for the read-only state
        /// that will be kept: true only with both LowerTolerance and MinimumTolerance at zero.
        /// </summary>
        private bool CoerceIsLowerToleranceReadOnly(bool newValue)
        {
            if (!IsLoaded || !_TemplateApplied)
            {
                _IsLowerToleranceReadOnlyDeferredInitialize = newValue;
                newValue = IsLowerToleranceReadOnly;
            }

            this.UpdateBoundValue(IsUniliteralProperty,
                                  newValue && Math.Abs(LowerTolerance) < double.Epsilon
                                           && Math.Abs(MinimumTolerance) < double.Epsilon);
            return newValue;
        }

        /// <summary>
        /// Parks the value before load and keeps the current one; there is no other effect.
        /// </summary>
        private bool CoerceIsUpperToleranceReadOnly(bool newValue)
        {
            if (!IsLoaded || !_TemplateApplied)
            {
                _IsUpperToleranceReadOnlyDeferredInitialize = newValue;
                newValue = IsUpperToleranceReadOnly;
            }
            return newValue;
        }

        /// <summary>
        /// Same for IsLinked, so a link set before load is replayed by
        /// UpdateDeferredInitializedValues.
        /// </summary>
        private bool CoerceIsLinked(bool newValue)
        {
            if (!IsLoaded || !_TemplateApplied)
            {
                _IsLinkedDeferredInitialize = newValue;
                newValue = IsLinked;
            }
            return newValue;
        }

        private void OnMinimumToleranceChanged(double newValue)
        {
            // The link toggle is visible only when neither bound is read-only and the range is
            // symmetric (minimum equals minus maximum, e.g. -1 and 1) or both limits still hold
            // their defaults; otherwise it is collapsed.
            if (_LinkControl != null)
            {
                _LinkControl.Visibility = !IsLowerToleranceReadOnly && !IsUpperToleranceReadOnly
                                          && (Math.Abs(newValue - -MaximumTolerance) < double.Epsilon
                                                  || (Math.Abs(newValue - double.MinValue) < 2.220446049250313e-016 && Math.Abs(MaximumTolerance - double.MaxValue) < 2.220446049250313e-016))
                                              ? Visibility.Visible
                                              : Visibility.Collapsed;
            }

            // Re-coerce LowerTolerance against the new minimum.
            CoerceValue(LowerToleranceProperty);
            // A new minimum of zero, with a read-only lower bound at zero, makes the control
            // unilateral.
            this.UpdateBoundValue(IsUniliteralProperty,
                                  IsLowerToleranceReadOnly && Math.Abs(LowerTolerance) < double.Epsilon
                                           && Math.Abs(newValue) < double.Epsilon);
            // Refreshes the overlay text after the lower value may have been clamped.
            UpdateCommonValueBox();
        }

        private void OnMaximumToleranceChanged(double newValue)
        {
            if (_LinkControl != null)
            {
                // Same visibility rule as OnMinimumToleranceChanged, seen from the maximum.
                _LinkControl.Visibility = !IsLowerToleranceReadOnly && !IsUpperToleranceReadOnly
                                          && (Math.Abs(newValue - -MinimumTolerance) < double.Epsilon
                                              || (Math.Abs(newValue - double.MaxValue) < 2.220446049250313e-016 && Math.Abs(MinimumTolerance - double.MinValue) < 2.220446049250313e-016))
                                              ? Visibility.Visible
                                              : Visibility.Collapsed;
            }

            // Re-coerce UpperTolerance against the new maximum.
            CoerceValue(UpperToleranceProperty);
        }


        private void OnIsLowerToleranceReadOnlyChanged(bool newValue)
        {
            if (_LinkControl != null)
            {
                // Visibility here depends only on the read-only flags and replaces any range-based
                // result set by the minimum and maximum handlers.
                _LinkControl.Visibility = newValue || IsUpperToleranceReadOnly
                                              ? Visibility.Collapsed
                                              : Visibility.Visible;
            }

            // A unilateral control whose lower bound becomes read-only refreshes its overlay.
            if (IsUniliteral && newValue)
                UpdateCommonValueBox();
        }


        private void OnIsUpperToleranceReadOnlyChanged(bool newValue)
        {
            if (_LinkControl != null)
            {
                // Same rule as for the lower flag: hidden if either bound is read-only.
                _LinkControl.Visibility = newValue || IsLowerToleranceReadOnly
                                              ? Visibility.Collapsed
                                              : Visibility.Visible;
            }
        }

        private void OnIsSymmetricChanged(bool newValue)
        {
            // In unilateral mode the box stays governed by IsUniliteral, so symmetry changes are
            // ignored there.
            if (!IsUniliteral)
                ShowOrHideCommonValueBox(newValue);
        }

        private void OnIsUniliteralChanged(bool newValue)
        {
            // Shows or hides the overlay with the unilateral flag, still subject to the focus
            // checks.
            ShowOrHideCommonValueBox(newValue);
        }

        private void OnBoxPrecisionChanged()
        {
            // Only the overlay text depends on box precision.
            UpdateCommonValueBox();
        }

        private void OnPrecisionChanged(byte? newValue)
        {
            // Falls back to the attached precision on this control when no value is given; the
            // chosen value is set as the attached UINumericBox precision on each box that exists.
            var precision = newValue ?? UINumericBox.GetPrecision(this);

            if (_LowerToleranceValueBox != null)
                UINumericBox.SetPrecision(_LowerToleranceValueBox, precision);

            if (_UpperToleranceValueBox != null)
                UINumericBox.SetPrecision(_UpperToleranceValueBox, precision);
        }
        #endregion Callbacks
        #endregion Methods

        #region LocalizeButtonText properties for subclasses

        /// <summary>
        /// Provide <see cref="Resources.UIToleranceControlLowerToleranceEmptyLabelText"/>
        /// as the <see cref="UINumericBox.EmptyLabel"/> for  <see cref="_LowerToleranceValueBox"/>.
        /// </summary>
        protected virtual string LtEmptyLabel => Properties.Resources.UIToleranceControlLowerToleranceEmptyLabelText;

        /// <summary>
        /// Provide <see cref="Resources.UIToleranceControlUpperToleranceEmptyLabelText"/>
        /// as the <see cref="UINumericBox.EmptyLabel"/> for <see cref="_UpperToleranceValueBox"/>.
        /// </summary>
        protected virtual string UtEmptyLabel => Properties.Resources.UIToleranceControlUpperToleranceEmptyLabelText;

        /// <summary>
        /// Provide <see cref="Resources.UIToleranceControlLowerToleranceTooltipText"/>
        /// </summary>
        protected virtual string LtTooltip => Properties.Resources.UIToleranceControlLowerToleranceTooltipText;

        /// <summary>
        /// Provide <see cref="Resources.UIToleranceControlUpperToleranceTooltipText"/>
        /// </summary>
        protected virtual string UtTooltip => Properties.Resources.UIToleranceControlUpperToleranceTooltipText;

        /// <summary>
        /// Provide <see cref="Resources.UIToleranceControlSymmetricToleranceTooltipText"/>
        /// </summary>
        protected virtual string SymmetricTooltip => Properties.Resources.UIToleranceControlSymmetricToleranceTooltipText;

        /// <summary>
        /// Provide <see cref="Resources.UIToleranceControlUnilateralToleranceTooltipText"/>
        /// </summary>
        protected virtual string UnilateralTooltip => Properties.Resources.UIToleranceControlUnilateralToleranceTooltipText;
        #endregion
#pragma warning disable CA1008
        public enum Spacing
        {
            Width = 0,
        }

        public enum LayerDefault
        {
            BgFill = 0,
            BgFillNumBox = 1,
            Icn = 2,
            Brace = 3,
            Link = 4,
            Underline = 5,
        }
#pragma warning restore CA1008
    }
}
