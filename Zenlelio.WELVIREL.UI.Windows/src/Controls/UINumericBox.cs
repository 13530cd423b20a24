/*
 * A WPF numeric entry control on a range base that shows the double Value as formatted text in a
 * templated text box and turns typed text back into a coerced value. The inner text box's Text is
 * bound two-way to Value through the nested NumericToTextConverter. That converter formats with
 * Precision and ValueStringFormat, optionally dropping decimals until the text fits, and parses
 * input, including the symmetric "+-" prefix and, when allowed, simple arithmetic. Value and
 * IsAmbiguousState set before both Loaded and OnApplyTemplate have run are parked in deferred
 * fields and applied once both flags are true, and the text binding is created at that point.
 * ResetFormat commits pending input on Enter or focus loss, pushing the parsed value to Value and
 * its binding source and re-reading the source to see whether it was taken. Validation errors swap
 * the tooltip for an error tooltip and restore the earlier tooltip or tooltip binding when they
 * clear.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using TextBox = System.Windows.Controls.TextBox;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// The template must supply a UITextBox under this part name; OnApplyTemplate throws a
    /// NullReferenceException if it is missing or of another type.
    /// </summary>
    [TemplatePart(Name = _TextBoxName, Type = typeof(UITextBox))]
    public class UINumericBox : UIRange, IUIToolBarNumericItem, ISettingControl, IDisposable
    {
        /// <summary>
        /// Handler for SymmetricValueInput, which ResetFormat raises with the negated parsed input
        /// after a committed entry that began with the symmetric prefix.
        /// </summary>
        public delegate void SymmetricValueInputEventHandler(object sender, SymmetricModeEventArgs e);

        /// <summary>
        /// Assigned as the automation id of the inner text box each time the template is applied.
        /// </summary>
        public const string AUTOMATIONID_TXT = "UIRangeControlTextBox";

        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string _TextBoxName = "PART_TextBox";

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected const string errorToolTipName = "errorToolTip";

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected const string errorToolTipStyleKey = "UIErrorToolTipStyle";

        /// <summary>
        /// Default for Precision; with the default ValueStringFormat this yields the format
        /// "{0:F4}", four decimals.
        /// </summary>
        internal const byte DEFAULT_PRECISION = 4;
        /// <summary>
        /// Two-character prefix, both signs in this order; in a non-default SymmetricMode, text
        /// starting with it is rewritten by ConvertBack and flagged by OnTextChanged.
        /// </summary>
        internal const string SYMMETRIC_VALUE_CHARACTERS = "+-";

        /// <summary>
        /// Set only after the PART_TextBox lookup succeeds; together with _IsLoaded it gates
        /// ResetFormat, the deferral in CoerceValue and the one-time setup of deferred values and
        /// the text binding.
        /// </summary>
        internal bool _IsTemplateApplied;
        /// <summary>
        /// OnLoaded and OnApplyTemplate each set their own flag and run the setup if the other flag
        /// is already true, so the setup happens whichever of the two comes last.
        /// </summary>
        internal bool _IsLoaded;
        /// <summary>
        /// One converter per control, shared by the text binding and by ResetFormat; it keeps the
        /// last user input and last accepted value between calls, so its Reset calls must come in
        /// the order ResetFormat uses.
        /// </summary>
        internal readonly NumericToTextConverter _Converter;
        /// <summary>
        /// A Value coerced before the control is loaded and templated is stored here while the
        /// default is returned; SetDeferredValues applies it and clears it.
        /// </summary>
        private double? _DeferredInitValue;
        /// <summary>
        /// IsAmbiguousState requested before initialization; CoerceValue also reads it before the
        /// live property so that a pending ambiguous state already governs the deferred Value.
        /// </summary>
        private bool? _DeferredInitIsAmbiguousState;
        /// <summary>
        /// Template part holding the bound text; null until OnApplyTemplate finds it, so every use
        /// is null-checked.
        /// </summary>
        private UITextBox _TextBox;

        private readonly bool _LockCoerceValue;
        /// <summary>
        /// Sentinel for GetBoundValue: negative infinity means a source query is running, a finite
        /// number is the value the source delivered, and null means no query is active.
        /// </summary>
        private double? _StoreValueAndIgnoreChange;

        /// <summary>
        /// Local tooltip saved while the error tooltip is shown; restored and cleared when the
        /// errors go away.
        /// </summary>
        private object _ToolTipCache;
        /// <summary>
        /// Tooltip binding saved while the error tooltip replaces it, so the binding can be set
        /// again once errors clear.
        /// </summary>
        private BindingExpression _ToolTipBindingExpressionCache;
        /// <summary>
        /// Watches Validation.HasError; created in OnLoaded and disposed in OnUnloaded, so it
        /// exists only while the control is loaded.
        /// </summary>
        private DependencyPropertyChangedNotifier<UINumericBox, bool> _HasErrorsNotifier;

        /// <summary>
        /// Set by OnTextChanged when edited text begins with the symmetric prefix; consumed and
        /// cleared when ResetFormat raises SymmetricValueInput.
        /// </summary>
        private bool _IsSymmetricModeSignUsed;


        /// <summary>
        /// Content shown instead of a number while IsAmbiguousState is true; defaults to three
        /// dashes.
        /// </summary>
        public static readonly DependencyProperty AmbiguousStateLabelProperty = DependencyProperty.Register
        (
            "AmbiguousStateLabel",
            typeof(object),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata("---", FrameworkPropertyMetadataOptions.AffectsMeasure)
        );
        
        internal static readonly DependencyProperty CaretBrushProperty = DependencyProperty.Register
        (
            "CaretBrush",
            typeof(Brush),
            typeof(UINumericBox),
            new PropertyMetadata(null)
        );
        
        public static readonly DependencyProperty EmptyLabelProperty = DependencyProperty.Register
        (
            "EmptyLabel",
            typeof(object),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange)
        );

        public static readonly DependencyProperty EmptyLabelForegroundProperty = DependencyProperty.Register
        (
            "EmptyLabelForeground",
            typeof(Brush),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata(new SolidColorBrush(), FrameworkPropertyMetadataOptions.AffectsRender)
        );

        public static readonly DependencyProperty FontSettingProperty = DependencyProperty.Register
        (
            "FontSetting",
            typeof(EFontSetting),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata(EFontSetting.Custom, FrameworkPropertyMetadataOptions.AffectsMeasure)
        );

        /// <summary>
        /// Binds two-way by default; the coerce callback keeps it at false until initialization and
        /// parks the requested value in _DeferredInitIsAmbiguousState.
        /// </summary>
        public static readonly DependencyProperty IsAmbiguousStateProperty = DependencyProperty.Register
        (
            "IsAmbiguousState",
            typeof(bool),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata
            (
                false,
                FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                null,
                (d, value) => ((UINumericBox)d).CoerceIsAmbiguousState((bool)value)
            )
        );

        /// <summary>
        /// When true, NaN is kept as an empty value and shown as empty text instead of being
        /// coerced to the default; a change re-renders the text.
        /// </summary>
        public static readonly DependencyProperty IsEmptyAllowedProperty = DependencyProperty.Register
        (
            "IsEmptyAllowed",
            typeof(bool),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange, (o, args) =>
            {
                var box = o as UINumericBox;
                box?.ResetFormat(true);
            })
        );

        /// <summary>
        /// When true, CoerceValue wraps values outside Minimum..Maximum around the range instead of
        /// using the base coercion.
        /// </summary>
        public static readonly DependencyProperty IsPeriodicProperty = DependencyProperty.Register
        (
            "IsPeriodic",
            typeof(bool),
            typeof(UINumericBox),
            new PropertyMetadata(false)
        );

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register
        (
            "IsReadOnly",
            typeof(bool),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange)
        );

        /// <summary>
        /// Adds a leading "+" to strictly positive displayed values; zero and negatives are
        /// unchanged.
        /// </summary>
        public static readonly DependencyProperty IsSignAlwaysVisibleProperty = DependencyProperty.Register
        (
            "IsSignAlwaysVisible",
            typeof(bool),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange, (o, args) =>
            {
                var box = o as UINumericBox;
                box?.ResetFormat(true);
            })
        );

        /// <summary>
        /// Enables the characters / * ( ) in input and the arithmetic fallback in ConvertBack, both
        /// only while SymmetricMode is DEFAULT.
        /// </summary>
        public static readonly DependencyProperty IsSimpleCalculationAllowedProperty = DependencyProperty.Register
        (
            "IsSimpleCalculationAllowed",
            typeof(bool),
            typeof(UINumericBox),
            new PropertyMetadata(false)
        );

        public static readonly DependencyProperty IsTextBlockImitationProperty = DependencyProperty.Register
        (
            "IsTextBlockImitation",
            typeof(bool),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange)
        );

        public static readonly DependencyProperty IsTextSelectableProperty = DependencyProperty.Register
        (
            "IsTextSelectable",
            typeof(bool),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata(true)
        );
        
        /// <summary>
        /// When set, OnLoaded pushes Value to a two-way source that validates through
        /// INotifyDataErrorInfo, so errors show without a user edit.
        /// </summary>
        public static readonly DependencyProperty IsUpdateValidationOnLoadProperty = DependencyProperty.Register
        (
            nameof(IsUpdateValidationOnLoad),
            typeof(bool),
            typeof(UINumericBox),
            new PropertyMetadata(false)
        );


        public static readonly DependencyProperty LeftLabelProperty = DependencyProperty.Register
        (
            "LeftLabel",
            typeof(object),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure)
        );

        public static readonly DependencyProperty LeftLabelForegroundProperty = DependencyProperty.Register
        (
            "LeftLabelForeground",
            typeof(Brush),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata(new SolidColorBrush(), FrameworkPropertyMetadataOptions.AffectsRender)
        );

        internal static readonly DependencyProperty LeftLabelPaddingProperty = DependencyProperty.Register
        (
            "LeftLabelPadding",
            typeof(Thickness),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata(new Thickness(0), FrameworkPropertyMetadataOptions.AffectsMeasure)
        );

        /// <summary>
        /// Registered as attached and inheritable, so a container can set one precision for all
        /// boxes below it; 0 also removes the decimal separators from the accepted input
        /// characters.
        /// </summary>
        public static readonly DependencyProperty PrecisionProperty = DependencyProperty.RegisterAttached
        (
            "Precision",
            typeof(byte),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata(DEFAULT_PRECISION, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.Inherits, (o, args) =>
            {
                var box = o as UINumericBox;
                box?.ResetFormat(true);
            })
        );
        
        /// <summary>
        /// When true and the box is not focused, Convert lowers the decimals until the text fits
        /// the visible width; while focused the full Precision is shown.
        /// </summary>
        public static readonly DependencyProperty IsAutoPrecisionProperty = DependencyProperty.Register
        (
            "IsAutoPrecision",
            typeof(bool),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange, (o, args) =>
            {
                var box = o as UINumericBox;
                box?.ResetFormat(true);
            })
        );

        public static readonly DependencyProperty RightLabelProperty = DependencyProperty.Register
        (
            "RightLabel",
            typeof(object),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure)
        );

        public static readonly DependencyProperty RightLabelForegroundProperty = DependencyProperty.Register
        (
            "RightLabelForeground",
            typeof(Brush),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata(new SolidColorBrush(), FrameworkPropertyMetadataOptions.AffectsRender)
        );

        internal static readonly DependencyProperty RightLabelPaddingProperty = DependencyProperty.Register
        (
            "RightLabelPadding",
            typeof(Thickness),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata(new Thickness(0), FrameworkPropertyMetadataOptions.AffectsMeasure)
        );

        /// <summary>
        /// DEFAULT disables symmetric handling; the other modes make ConvertBack rewrite "+-" input
        /// and disable simple calculation.
        /// </summary>
        public static readonly DependencyProperty SymmetricModeProperty = DependencyProperty.Register
        (
            "SymmetricMode",
            typeof(EUINumericBoxSymmetricMode),
            typeof(UINumericBox),
            new PropertyMetadata(EUINumericBoxSymmetricMode.DEFAULT)
        );
        
        /// <summary>
        /// Defaults to right alignment, as is usual for numbers.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register
        (
            "TextAlignment",
            typeof(TextAlignment),
            typeof(UINumericBox),
            new PropertyMetadata(TextAlignment.Right)
        );

        /// <summary>
        /// Delay in milliseconds of the Text-to-Value binding, 1500 by default; a change rebuilds
        /// that binding through OnUpdateValueDelayTimeChanged.
        /// </summary>
        public static readonly DependencyProperty UpdateValueDelayTimeProperty = DependencyProperty.Register
        (
            "UpdateValueDelayTime",
            typeof(int),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata(1500, FrameworkPropertyMetadataOptions.AffectsArrange, OnUpdateValueDelayTimeChanged)
        );
        
        /// <summary>
        /// A format for a format: "{0}" inside it is replaced by Precision, and the escaped braces
        /// collapse, so the default with Precision 2 gives "{0:F2}". Attached and inherited like
        /// Precision.
        /// </summary>
        public static readonly DependencyProperty ValueStringFormatProperty = DependencyProperty.RegisterAttached
        (
            "ValueStringFormat",
            typeof(string),
            typeof(UINumericBox),
            new FrameworkPropertyMetadata("{{0:F{0}}}", FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.Inherits, (o, args) =>
            {
                var box = o as UINumericBox;
                box?.ResetFormat(true);
            })
        );

        [Category("UI")]
        [Description("Defines generic content to be shown if control is in ambiguous state.")]
        public object AmbiguousStateLabel
        {
            get => GetValue(AmbiguousStateLabelProperty);
            set => SetValue(AmbiguousStateLabelProperty, value);
        }

        internal Brush CaretBrush
        {
            get => (Brush)GetValue(CaretBrushProperty);
            set => SetValue(CaretBrushProperty, value);
        }

        [Category("UI")]
        [Description("Defines generic label to be shown if 'Value' is 'double.NaN'.")]
        public object EmptyLabel
        {
            get => GetValue(EmptyLabelProperty);
            set => SetValue(EmptyLabelProperty, value);
        }

        [Category("UI")]
        [Description("Defines foreground brush of 'empty' label.")]
        public Brush EmptyLabelForeground
        {
            get => (Brush)GetValue(EmptyLabelForegroundProperty);
            set => SetValue(EmptyLabelForegroundProperty, value);
        }

        [Category("UI")]
        [Description("Defines generic forward label.")]
        public EFontSetting FontSetting
        {
            get => (EFontSetting)GetValue(FontSettingProperty);
            set => SetValue(FontSettingProperty, value);
        }

        [Category("UI")]
        [Description("Defines, if control is in ambiguous state.")]
        public bool IsAmbiguousState
        {
            get => (bool)GetValue(IsAmbiguousStateProperty);
            set => SetValue(IsAmbiguousStateProperty, value);
        }

        [Category("UI")]
        [Description("Defines, if 'Value' could be 'double.NaN'.")]
        public bool IsEmptyAllowed
        {
            get => (bool)GetValue(IsEmptyAllowedProperty);
            set => SetValue(IsEmptyAllowedProperty, value);
        }

        [Category("UI")]
        [Description("Defines, if 'Value' is periodic.")]
        public bool IsPeriodic
        {
            get => (bool)GetValue(IsPeriodicProperty);
            set => SetValue(IsPeriodicProperty, value);
        }

        [Category("UI")]
        [Description("Defines whether the control is read-only.")]
        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        [Category("UI")]
        [Description("Defines, if positive sign should be always visible.")]
        public bool IsSignAlwaysVisible
        {
            get => (bool)GetValue(IsSignAlwaysVisibleProperty);
            set => SetValue(IsSignAlwaysVisibleProperty, value);
        }

        [Category("UI")]
        [Description("Defines, if 'Value' could be calculated or not.")]
        public bool IsSimpleCalculationAllowed
        {
            get => (bool)GetValue(IsSimpleCalculationAllowedProperty);
            set => SetValue(IsSimpleCalculationAllowedProperty, value);
        }

        [Category("UI")]
        [Description("Defines, if control is in TextBlock imitation mode.")]
        public bool IsTextBlockImitation
        {
            get => (bool)GetValue(IsTextBlockImitationProperty);
            set => SetValue(IsTextBlockImitationProperty, value);
        }

        [Category("UI")]
        [Description("Defines, if text is selectable.")]
        public bool IsTextSelectable
        {
            get => (bool)GetValue(IsTextSelectableProperty);
            set => SetValue(IsTextSelectableProperty, value);
        }

        public bool IsUpdateValidationOnLoad
        {
            get => (bool)GetValue(IsUpdateValidationOnLoadProperty);
            set => SetValue(IsUpdateValidationOnLoadProperty, value);
        }

        [Category("UI")]
        [Description("Defines generic left label.")]
        public object LeftLabel
        {
            get => GetValue(LeftLabelProperty);
            set => SetValue(LeftLabelProperty, value);
        }

        [Category("UI")]
        [Description("Defines foreground brush of left label.")]
        public Brush LeftLabelForeground
        {
            get => (Brush)GetValue(LeftLabelForegroundProperty);
            set => SetValue(LeftLabelForegroundProperty, value);
        }

        [Category("UI")]
        [Description("Defines padding of left label.")]
        internal Thickness LeftLabelPadding
        {
            get => (Thickness)GetValue(LeftLabelPaddingProperty);
            set => SetValue(LeftLabelPaddingProperty, value);
        }

        /// <summary>
        /// Number of decimals used by GetFormat; a byte, so 0 to 255.
        /// </summary>
        [Category("UI")]
        [Description("Defines precision of representation.")]
        public byte Precision
        {
            get => (byte)GetValue(PrecisionProperty);
            set => SetValue(PrecisionProperty, value);
        }

        [Category("UI")]
        [Description("Determines whether the precision of a number that does not fit into the available space should be automatically reduced or not.")]
        public bool IsAutoPrecision
        {
            get => (bool)GetValue(IsAutoPrecisionProperty);
            set => SetValue(IsAutoPrecisionProperty, value);
        }

        [Category("UI")]
        [Description("Defines generic right label.")]
        public object RightLabel
        {
            get => GetValue(RightLabelProperty);
            set => SetValue(RightLabelProperty, value);
        }

        [Category("UI")]
        [Description("Defines foreground brush of right label.")]
        public Brush RightLabelForeground
        {
            get => (Brush)GetValue(RightLabelForegroundProperty);
            set => SetValue(RightLabelForegroundProperty, value);
        }

        [Category("UI")]
        [Description("Defines padding of right label.")]
        internal Thickness RightLabelPadding
        {
            get => (Thickness)GetValue(RightLabelPaddingProperty);
            set => SetValue(RightLabelPaddingProperty, value);
        }

        public EUINumericBoxSymmetricMode SymmetricMode
        {
            get => (EUINumericBoxSymmetricMode)GetValue(SymmetricModeProperty);
            set => SetValue(SymmetricModeProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets the text alignment")]
        public TextAlignment TextAlignment
        {
            get => (TextAlignment)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets the amount of time, in milliseconds, to wait before updating the binding source after the value on the target changes.")]
        public int UpdateValueDelayTime
        {
            get => (int)GetValue(UpdateValueDelayTimeProperty);
            set => SetValue(UpdateValueDelayTimeProperty, value);
        }

        public string ValueStringFormat
        {
            get => (string)GetValue(ValueStringFormatProperty);
            set => SetValue(ValueStringFormatProperty, value);
        }

        /// <summary>
        /// Raised after a committed symmetric-prefixed entry, carrying the negation of the parsed
        /// input.
        /// </summary>
        public event SymmetricValueInputEventHandler SymmetricValueInput;


        /// <summary>
        /// Gives Value a default of 0.0, two-way binding by default and a LostFocus update trigger;
        /// 0.0 is also what CoerceValue returns while it defers a value.
        /// </summary>
        static UINumericBox()
        {
            ValueProperty.OverrideMetadata(typeof(UINumericBox), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, null, false, UpdateSourceTrigger.LostFocus));
            // Shared instance used by templates to compute the right label padding.
            RightLabelPaddingConverter = new RightLabelPaddingConverterInt();
        }

        /// <summary>
        /// Handlers are attached in the constructor so the load and unload bookkeeping works for
        /// every instance.
        /// </summary>
        public UINumericBox()
        {
            Unloaded += OnUnloaded;
            Loaded += OnLoaded;

            // The converter keeps a reference to this control to read its properties and call its
            // coercion while converting.
            _Converter = new NumericToTextConverter(this);
        }


        /// <summary>
        /// Sets up error tracking once per load, optionally forces validation, then completes
        /// initialization if the template is already applied.
        /// </summary>
        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_HasErrorsNotifier == null)
            {
                _HasErrorsNotifier = new DependencyPropertyChangedNotifier<UINumericBox, bool>(this, Validation.HasErrorProperty);
                _HasErrorsNotifier.ValueChanged += OnHasErrorsChanged;

                // The notifier only reports later changes, so an error already present on load is
                // handled here directly.
                if (_HasErrorsNotifier.Value)
                {
                    OnHasErrorsChanged(_HasErrorsNotifier, null);
                }
            }

            if (IsUpdateValidationOnLoad)
            {
                var bindingExpression = GetBindingExpression(ValueProperty);
                if (bindingExpression != null)
                {
                    // Only bindings that can write back are pushed, and only when they validate
                    // through INotifyDataErrorInfo, because the push exists to trigger that
                    // validation.
                    if ((bindingExpression.ParentBinding.Mode == BindingMode.TwoWay) || (bindingExpression.ParentBinding.Mode == BindingMode.Default))
                    {
                        if (bindingExpression.ParentBinding.ValidatesOnNotifyDataErrors)
                        {
                            bindingExpression.UpdateSource();
                        }
                    }
                }
            }

            // Must be set before SetDeferredValues, since CoerceValue and ResetFormat check this
            // flag and would otherwise defer or skip again.
            _IsLoaded = true;

            if (_IsTemplateApplied)
            {
                SetDeferredValues();
                InitializeTextBox();
            }
        }

        /// <summary>
        /// Marks the control unloaded so ResetFormat does nothing and CoerceValue defers again, and
        /// releases the error notifier.
        /// </summary>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _IsLoaded = false;

            if (_HasErrorsNotifier != null)
            {
                _HasErrorsNotifier.ValueChanged -= OnHasErrorsChanged;
                _HasErrorsNotifier.Dispose();
                _HasErrorsNotifier = null;
            }
        }

        /// <summary>
        /// Runs synchronously on the control's dispatcher: the Unloaded handler is detached, then
        /// the unload cleanup runs once directly.
        /// </summary>
        public void Dispose()
        {
            Dispatcher?.Invoke(delegate
            {
                Unloaded -= OnUnloaded;
                OnUnloaded(this, null);
            });
        }

        /// <summary>
        /// Attached-property getter; throws NullReferenceException when element is null instead of
        /// passing null to GetValue.
        /// </summary>
        public static byte GetPrecision(UIElement element)
        {
            if (element == null)
            {
                throw new NullReferenceException("The passed parameter element was a null reference.");
            }
            return (byte)element.GetValue(PrecisionProperty);
        }

        /// <summary>
        /// Attached-property setter with the same null check; setting it on a container reaches all
        /// inheriting boxes.
        /// </summary>
        public static void SetPrecision(UIElement element, byte value)
        {
            if (element == null)
            {
                throw new NullReferenceException("The passed parameter element was a null reference.");
            }
            element.SetValue(PrecisionProperty, value);
        }

        /// <summary>
        /// Reads the inherited format template, in the form that GetFormat expects.
        /// </summary>
        public static string GetValueStringFormat(UIElement element)
        {
            if (element == null)
            {
                throw new NullReferenceException("The passed parameter element was a null reference.");
            }
            return (string)element.GetValue(ValueStringFormatProperty);
        }

        /// <summary>
        /// Sets the format template on any element so that descendant boxes inherit it.
        /// </summary>
        public static void SetValueStringFormat(UIElement element, string value)
        {
            if (element == null)
            {
                throw new NullReferenceException("The passed parameter element was a null reference.");
            }
            element.SetValue(ValueStringFormatProperty, value);
        }


        /// <summary>
        /// A new template can replace the inner text box, so the old one loses its TextChanged
        /// handler and Text binding before the part is looked up again.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Cleared first so that code running during template application treats the control as
            // not yet templated.
            _IsTemplateApplied = false;
            if (_TextBox != null)
            {
                _TextBox.TextChanged -= OnTextChanged;
                BindingOperations.ClearBinding(_TextBox, TextBox.TextProperty);
                _TextBox = null;
            }

            // base.OnApplyTemplate(); hat to be called TWICE when the ControlTemplate is used, once when the ControlTemplate is used
            // and once when it is applied

            base.OnApplyTemplate();
            // ApplyTemplate builds the visual tree if it is not built yet, so GetTemplateChild
            // below can find the part.
            base.ApplyTemplate();

            _TextBox = GetTemplateChild(_TextBoxName) as UITextBox;

            if (_TextBox == null)
            {
                throw new NullReferenceException("Unsuitable template. PART_TextBox control is missing.");
            }

            AutomationProperties.SetAutomationId(_TextBox, AUTOMATIONID_TXT);

            _IsTemplateApplied = true;
            // If Loaded already ran, this is the last of the two steps, so the deferred values and
            // the binding are applied here.
            if (_IsLoaded)
            {
                SetDeferredValues();
                InitializeTextBox();
            }
        }

        /// <summary>
        /// A triple click selects the whole text of the inner box.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            if (e.ClickCount == 3 && _TextBox != null)
            {
                _TextBox.SelectAll();
            }
        }

        /// <summary>
        /// Blocks any typed character outside the allowed set. Both the current culture's and the
        /// invariant decimal separator are allowed because ConvertBack tries both cultures; for
        /// example a "." typed under a culture with "," as separator still reaches the parser.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            string validCharacters = "0123456789Ee+-";
            if (Precision > 0)
            {
                validCharacters = validCharacters + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;
            }
            if (IsSimpleCalculationAllowed && SymmetricMode == EUINumericBoxSymmetricMode.DEFAULT)
            {
                validCharacters = validCharacters + "/*()";
            }

            // One disallowed character anywhere in the composed text rejects the whole input.
            if (e.Text.Except(validCharacters).Any())
            {
                e.Handled = true;
            }
            else if (IsTextChanged != null)
            {
                IsTextChanged = true;
            }

            base.OnPreviewTextInput(e);
        }

        /// <summary>
        /// Enter commits edited text, with the user-input check skipped; unedited text only clears
        /// the converter state and the key is marked handled. In both cases the text is selected
        /// again.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if ((e.Key == Key.Enter) || (e.Key == Key.Return))
            {
                if (_TextBox != null)
                {
                    if (IsTextChanged == true)
                    {
                        ResetFormat(false, true);
                    }
                    else
                    {
                        _Converter.Reset();
                        e.Handled = true;
                    }
                    _TextBox.SelectAll();
                }
            }

            // The numeric keypad decimal key is replaced by the current thread culture's
            // separator, so it types "," under a culture that uses a comma.
            if ((e.Key == Key.Decimal))
            {
                e.Handled = true;
                DecimalKeyPress(_TextBox, Thread.CurrentThread.CurrentCulture);
            }
        }

        /// <summary>
        /// Focus is passed on to the inner text box and the event is marked handled so it stops at
        /// this control.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            e.Handled = true;
            if (_TextBox != null)
            {
                Keyboard.Focus(_TextBox);
            }
        }

        /// <summary>
        /// Entering the control clears the edit flag, selects the text unless imitating a text
        /// block and, with auto precision, re-renders at full precision. Leaving it commits the
        /// text unless the control is ambiguous.
        /// </summary>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            if (e.NewValue as bool? == true)
            {
                if (IsTextChanged != null)
                {
                    IsTextChanged = false;
                }
                if (_TextBox != null && !IsTextBlockImitation)
                {
                    _TextBox.SelectAll();
                }
                if (IsAutoPrecision)
                {
                    ResetFormat(true);
                }
            }
            else if (e.NewValue as bool? == false && !IsAmbiguousState)
            {
                ResetFormat(false);
            }
        }


        /// <summary>
        /// With isOnlyView true only the text is re-rendered from Value. Otherwise the text is
        /// parsed and, when it came from the user, written to Value and checked against the bound
        /// source before the text is rendered again. Does nothing until the control is loaded and
        /// templated.
        /// </summary>
        protected void ResetFormat(bool isOnlyView, bool isIgnoreUserInputCheck = false)
        {
            if (!_IsLoaded || !_IsTemplateApplied)
            {
                return;
            }

            if (_TextBox != null)
            {
                var bindingExpression = BindingOperations.GetBindingExpressionBase(_TextBox, TextBox.TextProperty);
                if (bindingExpression != null)
                {
                    if (!isOnlyView && (IsReadOnly == false))
                    {
                        // Counts as user input only if the text was edited and either the caller
                        // asked to skip the check (Enter) or the converter has actually received
                        // text from the binding.
                        var isUserInput = (isIgnoreUserInputCheck || _Converter.IsUserInput) && (IsTextChanged == true);

                        // Clearing converter state first makes LastAcceptedValue reflect only the
                        // current text; IsTextChanged becomes null so edits raised while
                        // committing are not counted.
                        _Converter.Reset();
                        IsTextChanged = null;

                        // The return value is not used; the parse result is read from
                        // LastAcceptedValue, which holds the coerced value even when ConvertBack
                        // returns Binding.DoNothing.
                        _Converter.ConvertBack(_TextBox.Text, typeof(double), null, CultureInfo.CurrentCulture);
                        double lastValidValue = _Converter.LastAcceptedValue;
                        
                        if (isUserInput)
                        {
                            bool hasError = Validation.GetHasError(this);
                            BindingExpressionBase valueBinding = null;
                            // Null means Value is not data bound, the binding is detached, or the
                            // source delivered nothing usable.
                            double? bindingValue = GetBoundValue(ref valueBinding);

                            // Not bound: the parsed value becomes the local Value, and any active
                            // binding expression found is pushed.
                            if (!bindingValue.HasValue)
                            {
                                //Property Value is Local: set value
                                Value = lastValidValue;
                                if (valueBinding != null && valueBinding.Status == BindingStatus.Active)
                                {
                                    valueBinding.UpdateSource();
                                }
                            }
                            else
                            {
                                //If Property Value is bound, set value to source and compare with result 
                                if ((double.IsNaN(bindingValue.Value) == false && double.IsNaN(lastValidValue) == true)
                                    || (double.IsNaN(bindingValue.Value) == true && double.IsNaN(lastValidValue) == false)
                                    || (double.IsNaN(bindingValue.Value) == false && double.IsNaN(lastValidValue) == false && (hasError || Math.Abs(bindingValue.Value - lastValidValue) > double.Epsilon)))
                                {
                                    //Value different from input => set to source and check what actually arrived
                                    Value = lastValidValue;
                                    
                                    // Update target to make sure we get the latest value in the source
                                    if (valueBinding.Status == BindingStatus.Active)
                                    {
                                        // After Value is set, the target is refreshed from the
                                        // source and GetBoundValue queries it again, so the code
                                        // sees what the source kept rather than what was sent.
                                        valueBinding.UpdateTarget();
                                    }
                                    
                                    // Get bounding value from the source
                                    bindingValue = GetBoundValue(ref valueBinding);
                                    
                                    // Check if this is equal to the input value
                                    if (bindingValue.HasValue)
                                    {
                                        // If the source still differs after the write (NaN on only
                                        // one side, or numbers further apart than double.Epsilon),
                                        // the source did not take the value. Bindings with an
                                        // explicit or PropertyChanged trigger are pushed again;
                                        // for LostFocus or Default triggers Value is set once more
                                        // and then pushed.
                                        if ((double.IsNaN(bindingValue.Value) == false && double.IsNaN(lastValidValue) == true)
                                            || (double.IsNaN(bindingValue.Value) == true && double.IsNaN(lastValidValue) == false)
                                            || (double.IsNaN(bindingValue.Value) == false && double.IsNaN(lastValidValue) == false && Math.Abs(bindingValue.Value - lastValidValue) > double.Epsilon))
                                        {
                                            // UI was not updated => Value was probably invalid => push the last value that was set in the UI to the binding source again
                                            if (valueBinding.ParentBindingBase is Binding parentBinding && (parentBinding.UpdateSourceTrigger != UpdateSourceTrigger.LostFocus && parentBinding.UpdateSourceTrigger != UpdateSourceTrigger.Default))
                                            {
                                                if (valueBinding.Status == BindingStatus.Active)
                                                {
                                                    valueBinding.UpdateSource();
                                                }
                                            }
                                            else
                                            {
                                                Value = lastValidValue;
                                                if (valueBinding.Status == BindingStatus.Active)
                                                {
                                                    valueBinding.UpdateSource();
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Example: in SYMMETRIC_POSITIVE mode "+-5" parses to -5, so the event
                            // carries 5; in SYMMETRIC_NEGATIVE mode "+--5" parses to 5, so it
                            // carries -5.
                            if (_IsSymmetricModeSignUsed)
                            {
                                SymmetricValueInput?.Invoke(this, new SymmetricModeEventArgs { SymmetricValue = -_Converter._UserInputValue });
                                _IsSymmetricModeSignUsed = false;
                            }
                        }
                        else if (_TextBox.Text != (_Converter.Convert(Value, typeof(string), null, CultureInfo.CurrentCulture) as string))
                        {
                            // Text that differs from the formatted Value but did not come from
                            // user input is still taken as the new Value.
                            Value = lastValidValue;
                        }
                    }
                    // The converter is cleared before the target refresh because Convert returns
                    // Binding.DoNothing while it holds user input and the box has focus, which
                    // would leave the typed text unformatted.
                    _Converter.Reset();
                    bindingExpression.UpdateTarget();
                }
                // Back to the unedited state, also after a view-only refresh.
                IsTextChanged = false;
            }
        }


        /// <summary>
        /// Assigning null to Value is treated as a request for the ambiguous state.
        /// </summary>
        protected override void OnValuePropertyTriedSetToNull()
        {
            IsAmbiguousState = true;
        }

        /// <summary>
        /// While ambiguous, any real number ends the ambiguous state; NaN clears the text and keeps
        /// the state.
        /// </summary>
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);

            if (IsAmbiguousState)
            {
                if (!double.IsNaN(newValue))
                {
                    IsAmbiguousState = false;
                }
                else if (_TextBox != null)
                {
                    _TextBox.Text = "";
                    IsAmbiguousState = true;
                }
            }
        }

        /// <summary>
        /// The property-system path passes isInternalCoerce false, so values may still be deferred
        /// before initialization; the converter calls the private overload with true.
        /// </summary>
        protected override double CoerceValue(double value)
        {
            return CoerceValue(value, false);
        }

        /// <summary>
        /// Identity here; a derived class can map the stored Value to the shown number. Convert
        /// applies it after coercion.
        /// </summary>
        protected virtual double ConverterToDisplayValue(double value)
        {
            return value;
        }
        
        /// <summary>
        /// Inverse of ConverterToDisplayValue; ConvertBack applies it to the parsed number before
        /// coercion.
        /// </summary>
        protected virtual double ConverterFromDisplayValue(double value)
        {
            return value;
        }

        /// <summary>
        /// A new minimum can change how the value is coerced and shown, so the text is re-rendered.
        /// </summary>
        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);
            ResetFormat(true);
        }

        /// <summary>
        /// Same as for the minimum: the text is re-rendered against the new maximum.
        /// </summary>
        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            ResetFormat(true);
        }
        
        /// <summary>
        /// Tri-state edit flag: false means no edit since the last commit, true means the user
        /// changed the text, and null means a commit is running and edits are ignored.
        /// </summary>
        protected bool? IsTextChanged { get; set; } = false;

        
        /// <summary>
        /// The requested value is parked and the default (false) returned only while the control is
        /// neither loaded nor templated; SetDeferredValues applies the parked value later.
        /// </summary>
        private bool CoerceIsAmbiguousState(bool newValue)
        {
            var result = newValue;

            if (_IsLoaded == false && _IsTemplateApplied == false)
            {
                _DeferredInitIsAmbiguousState = newValue;
                result = (bool)IsAmbiguousStateProperty.DefaultMetadata.DefaultValue;
            }

            return result;
        }
        
        /// <summary>
        /// SetCurrentValue keeps existing bindings. Value is applied first, and because it now
        /// passes CoerceValue with both flags true it is no longer deferred; the still-pending
        /// ambiguous flag governs that coercion.
        /// </summary>
        private void SetDeferredValues()
        {
            if (_DeferredInitValue.HasValue)
            {
                SetCurrentValue(ValueProperty, _DeferredInitValue.Value);
                _DeferredInitValue = null;
            }
            if (_DeferredInitIsAmbiguousState.HasValue)
            {
                SetCurrentValue(IsAmbiguousStateProperty, _DeferredInitIsAmbiguousState.Value);
                _DeferredInitIsAmbiguousState = null;
            }
            ResetFormat(true);
        }
        
        /// <summary>
        /// The text box's Text is bound to this control's Value in two-way mode, pushed on every
        /// change after UpdateValueDelayTime milliseconds of quiet, through the shared converter.
        /// </summary>
        private void InitializeTextBox()
        {
            // The inner box follows this control's tooltip enabling at the time of binding.
            ToolTipService.SetIsEnabled(_TextBox, ToolTipService.GetIsEnabled(this));

            var binding = new Binding
            {
                Source = this,
                Path = new PropertyPath(ValueProperty),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Delay = UpdateValueDelayTime,
                Converter = _Converter,
                ConverterCulture = CultureInfo.CurrentCulture
            };

            BindingOperations.SetBinding(_TextBox, TextBox.TextProperty, binding);
            _TextBox.IsUpdateValidationOnLoad = false;
            _TextBox.TextChanged += OnTextChanged;
        }


        /// <summary>
        /// A binding already in use cannot be changed, so a copy with the new Delay is built and
        /// swapped in; the converter and source stay the same.
        /// </summary>
        private static void OnUpdateValueDelayTimeChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            var box = o as UINumericBox;
            if (box != null && box._TextBox != null)
            {
                var binding = BindingOperations.GetBinding(box._TextBox, TextBox.TextProperty);
                if (binding != null)
                {
                    var newBinding = new Binding
                    {
                        Source = binding.Source,
                        Path = binding.Path,
                        Mode = binding.Mode,
                        UpdateSourceTrigger = binding.UpdateSourceTrigger,
                        Converter = binding.Converter,
                        ConverterCulture = binding.ConverterCulture,
                        Delay = (int)args.NewValue
                    };

                    BindingOperations.ClearBinding(box._TextBox, TextBox.TextProperty);
                    BindingOperations.SetBinding(box._TextBox, TextBox.TextProperty, newBinding);
                }
            }
        }
        
        /// <summary>
        /// Injects the culture's decimal separator as a text composition, so it goes through the
        /// same preview filtering as typed text. An empty separator injects nothing.
        /// </summary>
        private static async void DecimalKeyPress(TextBox box, CultureInfo culture)
        {
            string textToCompose = culture.NumberFormat.NumberDecimalSeparator;
            if (!string.IsNullOrEmpty(textToCompose))
            {
                var comp = new TextComposition(InputManager.Current, box, textToCompose);
                TextCompositionManager.StartComposition(comp);
            }

            await Task.FromResult(false).ConfigureAwait(true);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs args)
        {
            // IsTextChanged == false means the first time that OnTextChanged is called after the first change of _TextBox.Text
            // therefore, it is set to true for further processing
            if (IsTextChanged == false)
            {
                // Text that still equals the formatted Value, such as after a refresh, keeps the
                // flag false.
                IsTextChanged = (_TextBox.Text != (_Converter.Convert(Value, typeof(string), null, CultureInfo.CurrentCulture) as string));
            }

            // Symmetric negative sign triggered
            if (SymmetricMode != EUINumericBoxSymmetricMode.DEFAULT)
            {
                if (IsTextChanged != null && IsTextChanged.Value)
                {
                    // Only an edited text that starts with both prefix characters sets the flag;
                    // any other edit clears it.
                    _IsSymmetricModeSignUsed = _TextBox.Text.StartsWith(SYMMETRIC_VALUE_CHARACTERS, StringComparison.CurrentCulture);
                }
            }
        }

        /// <summary>
        /// Reads the source value without changing Value: with the sentinel set, UpdateTarget sends
        /// the source value through CoerceValue, which records it and returns the current Value.
        /// Example: source 7.5 and Value 3 gives 7.5 while Value stays 3. An infinite source value
        /// cannot be told apart from the sentinel and yields null.
        /// </summary>
        private double? GetBoundValue(ref BindingExpressionBase valueBinding)
        {
            double? result = null;

            // The expression is looked up once and returned through ref so the caller can push or
            // refresh the same binding.
            if (valueBinding == null && BindingOperations.IsDataBound(this, ValueProperty))
            {
                valueBinding = BindingOperations.GetBindingExpressionBase(this, ValueProperty);
            }
            if (valueBinding != null && valueBinding.Status != BindingStatus.Detached)
            {
                _StoreValueAndIgnoreChange = double.NegativeInfinity;
                valueBinding.UpdateTarget();

                if (_StoreValueAndIgnoreChange != null && !double.IsInfinity(_StoreValueAndIgnoreChange.Value))
                {
                    result = _StoreValueAndIgnoreChange;
                }
                _StoreValueAndIgnoreChange = null;
            }
            return result;
        }

        private double CoerceValue(double value, bool isInternalCoerce)
        {
            // Case <2>: A current binding query via GetBoundValue() is active
            if (_StoreValueAndIgnoreChange != null)
            {
                // Only the first value delivered during the query is recorded; returning the
                // current Value blocks the source value from being applied.
                if (double.IsInfinity(_StoreValueAndIgnoreChange.Value))
                {
                    _StoreValueAndIgnoreChange = value;
                }
                return Value;
            }

            if (_LockCoerceValue)
            {
                return value;
            }

            // The Value default of 0.0 from the static constructor.
            double? defaultValue = (double?)ValueProperty.DefaultMetadata.DefaultValue;

            // Case <1>: We're in pre-loaded state (User-defined default value or control not initialized otherwise deferred
            //        till initialization
            if (isInternalCoerce == false)
            {
                if (!_IsLoaded || !_IsTemplateApplied)
                {
                    // Deferred when the value differs from the default by more than about 2.2e-16,
                    // is NaN against a non-NaN default, or is a number after a deferred NaN.
                    // Example: Value = 5 before load stores 5 and returns 0.0; NaN needs its own
                    // test because the difference with NaN is never greater than the tolerance.
                    if (defaultValue == null || ((double.IsNaN(value) && !double.IsNaN(defaultValue.Value)) || (_DeferredInitValue != null && double.IsNaN(_DeferredInitValue.Value) && !double.IsNaN(value)) || (Math.Abs(defaultValue.Value - value) > 2.220446049250313e-16)))
                    {
                        // Deferred value if existing value <> value
                        _DeferredInitValue = value;
                        return (double)ValueProperty.DefaultMetadata.DefaultValue;
                    }
                }
            }

            // Case <3>: We're good to go! Proceed!
            double result = value;
            // A pending ambiguous state counts, so a deferred Value is coerced under the state it
            // will have.
            var isAmbiguousState = _DeferredInitIsAmbiguousState ?? IsAmbiguousState;
            // In the ambiguous state every value, NaN included, passes unchanged.
            if (!isAmbiguousState)
            {
                // NaN is kept as is only when empty values are allowed.
                if (!IsEmptyAllowed || !double.IsNaN(value))
                {
                    if (IsPeriodic && !double.IsNaN(value))
                    {
                        double range = (Maximum - Minimum);
                        if (range < double.Epsilon)
                        {
                            result = Minimum;
                        }
                        else
                        {
                            // Wraps by the remainder of the excess: with Minimum 0 and Maximum
                            // 360, 370 becomes 10 and -30 becomes 330. A range below
                            // double.Epsilon collapses to Minimum.
                            result = value > Maximum ? Minimum + (value - Maximum) % range : value < Minimum ? Maximum - (Minimum - value) % range : value;
                        }
                    }
                    else
                    {
                        // Non-periodic values use the base coercion; a NaN result is replaced by
                        // the 0.0 default when empty values are not allowed.
                        result = base.CoerceValue(value);
                        if (double.IsNaN(result) && !IsEmptyAllowed)
                        {
                            return (double)ValueProperty.DefaultMetadata.DefaultValue;
                        }
                    }
                }
            }
            return result;
        }
        #region implementation of ISettingControl

        void ISettingControl.OnSettingsChanged(IUISettings oldSettings, IUISettings newSettings)
        {
        }
        #endregion

        /// <summary>
        /// Shows validation errors in a tooltip, but only when an error template is set. On the
        /// first error the previous tooltip or its binding is saved, and each cache is only filled
        /// when empty; when the errors clear, the saved tooltip, then the saved binding, is
        /// restored, otherwise the tooltip is removed.
        /// </summary>
        private static void OnHasErrorsChanged(object sender, EventArgs e)
        {
            var box = (sender as DependencyPropertyChangedNotifier<UINumericBox, bool>)?.Source;

            if ((box == null) || (Validation.GetErrorTemplate(box) == null))
            {
                return;
            }

            if (Validation.GetHasError(box))
            {
                var toolTipBindingExpression = BindingOperations.GetBindingExpression(box, ToolTipProperty);
                if (toolTipBindingExpression != null && box._ToolTipBindingExpressionCache == null)
                {
                    box._ToolTipBindingExpressionCache = toolTipBindingExpression;
                }
                else if (toolTipBindingExpression == null && box._ToolTipCache == null)
                {
                    box._ToolTipCache = box.ToolTip;
                }

                // A new error tooltip is created for each change, with the current errors as
                // content and the shared error style, which may be null if the resource is
                // missing.
                box.ToolTip = new UIToolTip()
                {
                    Name = errorToolTipName,
                    Content = Validation.GetErrors(box),
                    Style = box.FindResource(errorToolTipStyleKey) as Style
                };
            }
            else
            {
                if (box._ToolTipCache != null)
                {
                    box.ToolTip = box._ToolTipCache;
                    box._ToolTipCache = null;

                    // A restored ToolTip object with no content would show an empty box, so it is
                    // dropped.
                    var toolTip = box.ToolTip as ToolTip;
                    if (toolTip != null && toolTip.Content == null)
                    {
                        box.ToolTip = null;
                    }
                }
                else if (box._ToolTipBindingExpressionCache != null)
                {
                    box.SetBinding(ToolTipProperty, box._ToolTipBindingExpressionCache.ParentBinding);
                    box._ToolTipBindingExpressionCache = null;
                }
                else
                {
                    box.ToolTip = null;
                }
            }
        }
        #region implementation of IUIToolBarNumericItem

        /// <summary>
        /// Collapsed is used for hiding, but Hidden also reads as hidden because any state other
        /// than Visible counts.
        /// </summary>
        bool IUIHideableItem.IsHidden { get => Visibility != Visibility.Visible; set => Visibility = value ? Visibility.Collapsed : Visibility.Visible; }
        uint IUIToolBarNumericItem.Precision => Precision;
        /// <summary>
        /// Labels that are not strings are reported as null to the toolbar interface.
        /// </summary>
        string IUIToolBarNumericItem.EmptyLabel => EmptyLabel as string;
        string IUIToolBarNumericItem.RightLabel => RightLabel as string;

        object IUIItem.ToolTip => ToolTip;
        #endregion

        /// <summary>
        /// Formats Value with the invariant culture for non-UI use; gives an empty string when the
        /// converter declines, for example in the ambiguous state or while focused user input is
        /// pending.
        /// </summary>
        public string ValueString
        {
            get
            {
                var displayValue = _Converter.Convert(Value, typeof(string), null, CultureInfo.InvariantCulture) as string;
                return displayValue ?? string.Empty;
            }
        }

        /// <summary>
        /// The number in display units, after ConverterToDisplayValue.
        /// </summary>
        internal double DisplayValue => ConverterToDisplayValue(Value);
        internal object DisplayRightLabel => _TextBox?.RightLabel;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IMultiValueConverter RightLabelPaddingConverter { get; }

        public enum Spacing
        {
            Margin, Padding, LeftLabelPadding, RightLabelPadding, MinHeight
        }

        public enum LayerActive
        {
            BgFill,
            BgStroke,
            Txt,
            Unit
        }

        public enum LayerDefault
        {
            BgFill,
            BgStroke,
            Txt,
            Unit
        }

        /// <summary>
        /// Converts between Value and text. Convert formats and, with auto precision, shortens the
        /// text to fit; ConvertBack parses text through cultures, symmetric rewriting and optional
        /// arithmetic, and records raw and coerced results for ResetFormat.
        /// </summary>
        internal class NumericToTextConverter : IValueConverter
        {
            private readonly UINumericBox _Parent;
            /// <summary>
            /// Trimmed text last received from the binding; non-null marks pending user input and
            /// stops Convert from overwriting the text while focused.
            /// </summary>
            private string _UserInput;
            /// <summary>
            /// Parsed input after display conversion but before coercion; ResetFormat negates it
            /// for SymmetricValueInput.
            /// </summary>
            internal double _UserInputValue = double.NaN;
            /// <summary>
            /// Last value after coercion in either direction; ResetFormat reads it as the value to
            /// commit.
            /// </summary>
            private double _LastAcceptedValue = double.NaN;
            
            public double LastAcceptedValue => _LastAcceptedValue;
            
            public bool IsUserInput => _UserInput != null;

            public NumericToTextConverter(UINumericBox parent)
            {
                _Parent = parent;
            }
            
            /// <summary>
            /// Clears every piece of state, making the converter behave as if no user input had
            /// arrived.
            /// </summary>
            public void Reset()
            {
                _UserInput = null;
                _UserInputValue = double.NaN;
                _LastAcceptedValue = double.NaN;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Declines while focused user input is pending, for unset or non-double values,
                // and in the ambiguous state, which shows AmbiguousStateLabel instead.
                if (((_UserInput != null) && (_Parent.IsKeyboardFocusWithin)) || (value == DependencyProperty.UnsetValue) || !(value is double) || (_Parent.IsAmbiguousState))
                {
                    return Binding.DoNothing;
                }

                // NaN with empty values allowed becomes empty text and is recorded as the accepted
                // value.
                if (_Parent.IsEmptyAllowed && double.IsNaN((double)value))
                {
                    _LastAcceptedValue = (double)value;
                    return "";
                }

                // Coerced without deferral, recorded, then mapped to display units before
                // formatting.
                double newValue = _Parent.ConverterToDisplayValue(_LastAcceptedValue = _Parent.CoerceValue((double)value, true));
                string prefixString = (_Parent.IsSignAlwaysVisible && newValue > 0) ? "+" : string.Empty;

                try
                {
                    byte precision = _Parent.Precision;

                    // If IsAutoPrecision is turned on and the textbox. is not in focused state the decimals are reduced until all characters of the value fit inside its bounds.
                    // The formatted TextBox. text does not reflect the sliders Value property. This behaviour is similar to common windows tablet pc code. 
                    if (precision > 0 && _Parent.IsAutoPrecision && !_Parent.IsKeyboardFocusWithin)
                    {
                        // The available width is the text host's width minus its padding and 4
                        // more pixels, measured with the font chosen by FontSetting at 96 pixels
                        // per inch. Decimals drop one at a time: with Precision 4 a value of
                        // 12.34567 tries "12.3457", then "12.346", and so on. Precision 0 is
                        // returned even if too wide.
                        var scrollViewer = ExtendedVisualTreeHelper.FindVisualChild(_Parent._TextBox, "PART_ContentHost") as ScrollViewer;

                        if (scrollViewer != null && DoubleFloatHelpers.Compare(scrollViewer.ActualWidth, 0) > 0)
                        {
                            var fontDef = UISettings.GetSettings(_Parent)[_Parent.FontSetting];

                            if (fontDef != null)
                            {
                                var typeFace = new Typeface(fontDef.FontFamily, fontDef.FontStyle, fontDef.FontWeight, fontDef.FontStretch);

                                double width = scrollViewer.ActualWidth - scrollViewer.Padding.Left - scrollViewer.Padding.Right - 4;

                                for (; ; precision--)
                                {
                                    var txt = prefixString + string.Format(culture, GetFormat(precision), newValue);

                                    if (precision == 0)
                                    {
                                        return txt;
                                    }

                                    var formattedTxt = new FormattedText(txt , CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeFace, fontDef.FontSize, System.Windows.Media.Brushes.Black, null, 96);

                                    if (!(DoubleFloatHelpers.Compare(width, formattedTxt.Width) < 0))
                                    {
                                        return txt;
                                    }
                                }
                            }
                        }
                    }

                    // Ordinary formatting with the full precision, also used when the fitting data
                    // is unavailable.
                    return prefixString + string.Format(culture, GetFormat(precision), newValue);
                }
                catch (FormatException)
                {
                    // A malformed format string leaves the text as it is instead of failing.
                    return Binding.DoNothing;
                }
            }
            
            /// <summary>
            /// Parses edited text into a coerced Value. A parsed value that coercion does not
            /// change is returned; otherwise, and for unparsable text, Binding.DoNothing is
            /// returned and ResetFormat applies LastAcceptedValue on commit.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == DependencyProperty.UnsetValue)
                {
                    return Binding.DoNothing;
                }

                _UserInput = ((string)value)?.Trim();
                if (_UserInput == null)
                {
                    return Binding.DoNothing;
                }

                // Float accepts surrounding whitespace, a leading sign, a decimal point and an
                // exponent, but no group separators.
                var style = NumberStyles.Float;

                // Force UI to show the decimal separator character if user types so
                // -> e.g. user types 42 followed by "," within an English setup culture
                if (_UserInput.Contains(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, StringComparison.CurrentCulture) &&
                    _UserInput.Contains(NumberFormatInfo.CurrentInfo.NumberGroupSeparator, StringComparison.CurrentCulture))
                {
                    // Group separators are only accepted together with a decimal separator: under
                    // en-US "1,234.5" parses to 1234.5, while "1,234" fails both parses.
                    style |= NumberStyles.AllowThousands;
                }

                EUINumericBoxSymmetricMode isNumberSymmetricSign = _Parent.SymmetricMode;

                // The prefix is removed, then in SYMMETRIC_NEGATIVE mode one leading "-" is also
                // removed, and in SYMMETRIC_POSITIVE mode a leading "+" becomes "-" or a "-" is
                // inserted. Example: "+-7" gives "-7" in positive mode.
                if (isNumberSymmetricSign != EUINumericBoxSymmetricMode.DEFAULT && _UserInput.StartsWith(SYMMETRIC_VALUE_CHARACTERS, StringComparison.CurrentCulture))
                {
                    _UserInput = _UserInput.Substring(2);
                    if (isNumberSymmetricSign == EUINumericBoxSymmetricMode.SYMMETRIC_NEGATIVE && _UserInput.StartsWith("-", StringComparison.CurrentCulture))
                    {
                        _UserInput = _UserInput.Substring(1);
                    }
                    else if (isNumberSymmetricSign == EUINumericBoxSymmetricMode.SYMMETRIC_POSITIVE && !_UserInput.StartsWith("-", StringComparison.CurrentCulture))
                    {
                        _UserInput = _UserInput.StartsWith("+", StringComparison.CurrentCulture) ? _UserInput.Replace("+", "-", StringComparison.CurrentCulture) : _UserInput.Insert(0, "-");
                    }
                }

                // The current culture is tried first, then the invariant one, so under a culture
                // with a comma separator "2.5" fails the first parse and is read as 2.5 by the
                // second.
                if (double.TryParse(_UserInput, style, CultureInfo.CurrentCulture, out _LastAcceptedValue)
                    || (double.TryParse(_UserInput, style, CultureInfo.InvariantCulture, out _LastAcceptedValue)))
                {
                    _LastAcceptedValue = _Parent.ConverterFromDisplayValue(_LastAcceptedValue);
                    _UserInputValue = _LastAcceptedValue;
                    double coercedVaue = _Parent.CoerceValue(_LastAcceptedValue, true);
                    // Values within 1e-15 of their coerced form are returned to the binding; an
                    // out-of-range input is not pushed, but its coerced value is kept, for example
                    // 150 becomes 100 with Maximum 100.
                    if (Math.Abs(_LastAcceptedValue - coercedVaue) <= 1e-15)
                    {
                        return _LastAcceptedValue = coercedVaue;
                    }
                    _LastAcceptedValue = coercedVaue;
                }
                else if (_Parent.IsSimpleCalculationAllowed && isNumberSymmetricSign == EUINumericBoxSymmetricMode.DEFAULT && _UserInput.Length > 0)
                {
                    try
                    {
                        // first try: assume that a "," is a decimal separator (for example the German one) and replace it with a dot
                        _LastAcceptedValue = (double)Calculator.Instance.Convert(0.0, typeof(double), _UserInput, culture);

                        // when the precision of the text box. = 0 then the calculated value will be rounded for better conformity with users. expectations
                        if (_Parent.Precision == 0)
                        {
                            // Rounding away from zero turns 2.5 into 3 and -2.5 into -3.
                            _LastAcceptedValue = Math.Round(_LastAcceptedValue, MidpointRounding.AwayFromZero);
                        }

                        _LastAcceptedValue = _Parent.ConverterFromDisplayValue(_LastAcceptedValue);
                        _UserInputValue = _LastAcceptedValue;
                        double coercedVaue = _Parent.CoerceValue(_LastAcceptedValue, true);
                        if (Math.Abs(_LastAcceptedValue - coercedVaue) <= 1e-15)
                        {
                            return _LastAcceptedValue = coercedVaue;
                        }
                        _LastAcceptedValue = coercedVaue;
                    }
                    catch
                    {
                        // second try: assume that a dot is a decimal separator (this should occur with the English setup); default setup is German!
                        try
                        {
                            // Every occurrence of the first character of the culture's separator
                            // is replaced by a dot, so "1,5*2" becomes "1.5*2" under a comma
                            // culture.
                            string editing = _UserInput.Replace(culture.NumberFormat.NumberDecimalSeparator.First(), '.');

                            _LastAcceptedValue = (double)Calculator.Instance.Convert(0.0, typeof(double), editing, culture);

                            // when the precision of the text box. = 0 then the calculated value will be rounded for better conformity with users. expectations
                            if (_Parent.Precision == 0)
                            {
                                _LastAcceptedValue = Math.Round(_LastAcceptedValue, MidpointRounding.AwayFromZero);
                            }

                            _LastAcceptedValue = _Parent.ConverterFromDisplayValue(_LastAcceptedValue);
                            _UserInputValue = _LastAcceptedValue;
                            double coercedVaue = _Parent.CoerceValue(_LastAcceptedValue, true);
                            if (Math.Abs(_LastAcceptedValue - coercedVaue) <= 1e-15)
                            {
                                return _LastAcceptedValue = coercedVaue;
                            }
                            _LastAcceptedValue = coercedVaue;
                        }
                        catch
                        {
                            // third try: return NaN
                            _LastAcceptedValue = _Parent.CoerceValue(double.NaN, true);
                            if (_Parent.IsEmptyAllowed && double.IsNaN(_LastAcceptedValue))
                            {
                                return _LastAcceptedValue;
                            }
                        }
                    }
                }
                else
                {
                    // Unparsable text with no calculation, and empty text, end here; empty text
                    // thus becomes NaN when empty values are allowed.
                    _LastAcceptedValue = _Parent.CoerceValue(double.NaN, true);
                    if (_Parent.IsEmptyAllowed && double.IsNaN(_LastAcceptedValue))
                    {
                        return _LastAcceptedValue;
                    }
                }

                return Binding.DoNothing;
            }

            /// <summary>
            /// A template containing "{0}" is filled with the precision, so "{{0:F{0}}}" with 3
            /// gives "{0:F3}". Any other text is used as the format, with one outer brace removed
            /// from doubled braces, so "{{0:N2}}" becomes "{0:N2}".
            /// </summary>
            private string GetFormat(byte precision)
            {
                string result;
                if (_Parent.ValueStringFormat.Contains("{0}", StringComparison.InvariantCulture))
                {
                    result = string.Format(CultureInfo.CurrentCulture, _Parent.ValueStringFormat, precision);
                }
                else
                {
                    result = _Parent.ValueStringFormat;
                    if (result.StartsWith("{{", StringComparison.InvariantCulture))
                    {
                        result = result.Substring(1, result.Length - 1);
                    }
                    if (result.EndsWith("}}", StringComparison.InvariantCulture))
                    {
                        result = result.Substring(0, result.Length - 1);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Adjusts the right label's left padding for units written as one prime-like or
        /// degree-like mark, or as two to four apostrophes, moving the unit close to the number.
        /// The new left padding is 0 in the Light theme and -8 otherwise, and the other sides are
        /// kept.
        /// </summary>
        private class RightLabelPaddingConverterInt : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Needs the current padding and the unit; any other input leaves the target
                // unchanged.
                if (values == null || values.Length < 2)
                {
                    return Binding.DoNothing;
                }

                double offset = ApplicationResources.Instance.ActiveThemeType == EUITheme.Light ? 0d : -8d;

                var thickness = (Thickness)values[0];

                var unitString = values[1] as string;

                // The unit may come as a one-character string or a char; longer strings skip the
                // switch and are checked against the apostrophe sequences below.
                switch (unitString?.Length == 1 ? unitString[0] : values[1] is char ? (char?)values[1] : null)
                {
                    case '\'': // apostrophe
                    case '°':  // degree
                    case '²':  // superscript 2
                    case '³':  // superscript 3
                    case '´':  // accute
                    case 'ʹ':  // letter prime
                    case 'ʺ':  // letter double prime
                    case '′':  // prime - first derivative operator
                    case '″':  // double prime - second derivative operator
                    case '‴':  // triple prime
                    case '‵':  // reversed prime
                    case '‶':  // reversed double prime
                    case '‷':  // reversed triple prime
                    case '⁗':  // quadruple prime

                        return new Thickness(offset, thickness.Top, thickness.Right, thickness.Bottom);
                }

                if (unitString == "''" || unitString == "'''" || unitString == "''''")
                {
                    return new Thickness(offset, thickness.Top, thickness.Right, thickness.Bottom);
                }

                return thickness;
            }

            /// <summary>
            /// One-way only: there is no way to get the unit back from the padding.
            /// </summary>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
