using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  /// <summary>
  /// Represents range typed slider with support of a few scenarios.
  /// Current limit is up to two thumb scenarios.
  /// Supported functionalities are:
  /// - single value slider with one thumb,
  /// - ranged value with possibility for end or both ends of slider value rearangement,
  /// - ranged value with center thumb that allows joint movement of slider value ends.
  /// All scenarios technically supporst only increments, decrements and jumping values.
  /// Additionally has been supported snapping values, possibility for placing tick with
  /// frequncy and showing tick value labels.
  /// </summary>
  [TemplatePart(Name = VALUE_THUMB_NAME, Type = typeof(Thumb))]
  [TemplatePart(Name = SECOND_VALUE_THUMB_NAME, Type = typeof(Thumb))]
  [TemplatePart(Name = MIDDLE_THUMB_NAME, Type = typeof(Thumb))]
  [TemplatePart(Name = DECREASE_BUTTON_NAME, Type = typeof(RepeatButton))]
  [TemplatePart(Name = INCREASE_BUTTON_NAME, Type = typeof(RepeatButton))]
  [TemplatePart(Name = GRID_NAME, Type = typeof(Grid))]
  [TemplatePart(Name = DECREASE_FIELD_NAME, Type = typeof(ColumnDefinition))]
  [TemplatePart(Name = INCREASE_FIELD_NAME, Type = typeof(ColumnDefinition))]
  [TemplatePart(Name = THUMB_FIELD_NAME, Type = typeof(ColumnDefinition))]
  public class UIRangeSlider : UIRangedInterval, IDisposable
  {
    #region definitions

    /// <summary>
    /// First thumb name on template that corresponds to a
    /// <see cref="UIRangeSlider.Value"/> dependency property.
    /// </summary>
    internal const string VALUE_THUMB_NAME = "PART_ValueThumb";

    /// <summary>
    /// Second thumb name on template that corresponds to a
    /// <see cref="UIRangeSlider.SecondValue"/> dependency property.
    /// </summary>
    internal const string SECOND_VALUE_THUMB_NAME = "PART_SecondValueThumb";

    /// <summary>
    /// Middle thumb that joins two ends of slider with separate thumbs.
    /// </summary>
    internal const string MIDDLE_THUMB_NAME = "PART_MiddleThumb";

    /// <summary>
    /// Decrease button name on template that corresponds to a
    /// <see cref="UIRangeSlider.Value"/> dependency property.
    /// </summary>
    internal const string DECREASE_BUTTON_NAME = "PART_DecreaseButton";

    /// <summary>
    /// Increase button name on template that corresponds to a
    /// <see cref="UIRangeSlider.SecondValue"/> dependency property.
    /// </summary>
    internal const string INCREASE_BUTTON_NAME = "PART_IncreaseButton";

    /// <summary>
    /// Grid name on template that holds the decrease, thumb and increase columns.
    /// </summary>
    internal const string GRID_NAME = "PART_Grid";

    /// <summary>
    /// DecreaseField column name on template.
    /// </summary>
    internal const string DECREASE_FIELD_NAME = "PART_DecreaseField";

    /// <summary>
    /// IncreaseField column name on template.
    /// </summary>
    internal const string INCREASE_FIELD_NAME = "PART_IncreaseField";

    /// <summary>
    /// ThumbField column name on template.
    /// </summary>
    internal const string THUMB_FIELD_NAME = "PART_ThumbField";

    #endregion

    #region data members

    private Thumb _ValueThumb;
    private Thumb _SecondValueThumb;
    private Thumb _MiddleThumb;
    private RepeatButton _DecreaseButton;
    private RepeatButton _IncreaseButton;
    private Grid _Grid;
    private ColumnDefinition _DecreaseField;
    private ColumnDefinition _IncreaseField;
    private ColumnDefinition _ThumbField;
    private bool _DeferredUpdate = false;

    #endregion

    #region properties

    /// <summary>
    /// Gets a value indicating whether values that represents the thumbs position are identical or not.
    /// </summary>
    public bool AreValuesEqual
    {
      // The getter returns the value that OnValueChanged and OnSecondValueChanged keep updated.
      get
      {
        return (bool)GetValue(AreValuesEqualProperty);
      }

      // The setter always throws. The value is written only internally through SetValue.
      set
      {
        throw new NotSupportedException("An attempt to modify read-only property AreValuesEqual");
      }
    }

    /// <summary>
    /// Gets or sets a bottom or left type label.
    /// </summary>
    [Category("UI"),
    Description("Defines generic bottom or left label.")]
    public object BottomLeftLabel
    {
      get
      {
        return GetValue(BottomLeftLabelProperty);
      }

      set
      {
        SetValue(BottomLeftLabelProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether sliding thumb(s) snaps
    /// to the nearest possible value determined by tick frequency value or not.
    /// </summary>
    public bool IsSnapToTickEnabled
    {
      get
      {
        return (bool)GetValue(IsSnapToTickEnabledProperty);
      }

      set
      {
        SetValue(IsSnapToTickEnabledProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether tick labels are visible or not.
    /// </summary>
    public bool IsTickLabelVisible
    {
      get
      {
        return (bool)GetValue(IsTickLabelVisibleProperty);
      }

      set
      {
        SetValue(IsTickLabelVisibleProperty, value);
      }
    }

    /// <summary>
    /// Gets a value indicating whether any of the slider thumbs is currently changing or not.
    /// </summary>
    [Category("UI"),
    Description("Gets a value that determines whether value is currently changing or not.")]
    public bool IsValueChanging
    {
      get
      {
        return (bool)GetValue(IsValueChangingProperty);
      }

      // The setter always throws. The value changes only through SetIsValueChanging.
      set
      {
        throw new Exception("An attempt to modify read-only property IsValueChanging");
      }
    }

    /// <summary>
    /// Gets or sets a value representing slider tick frequency.
    /// It is in use by snapping functionality as well as tick placement.
    /// </summary>
    public double TickFrequency
    {
      get
      {
        return (double)GetValue(TickFrequencyProperty);
      }

      set
      {
        SetValue(TickFrequencyProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets a value that determines if tick(s) be placed on top, left, bottom or right site of slider.
    /// It directly interacts with <see cref="TickFrequency"/> property value.
    /// </summary>
    public TickPlacement TickPlacement
    {
      get
      {
        return (TickPlacement)GetValue(TickPlacementProperty);
      }

      set
      {
        SetValue(TickPlacementProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets custom ticks that uses <see cref="DoubleCollection"/> type
    /// that represent slider values that will be marked with tick.
    /// </summary>
    public DoubleCollection Ticks
    {
      get
      {
        return (DoubleCollection)GetValue(TicksProperty);
      }

      set
      {
        SetValue(TicksProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets a top or right type label.
    /// </summary>
    [Category("UI"),
    Description("Defines generic top or right label.")]
    public object TopRightLabel
    {
      get
      {
        return GetValue(TopRightLabelProperty);
      }

      set
      {
        SetValue(TopRightLabelProperty, value);
      }
    }

    #endregion

    #region constructors

    /// <summary>
    /// The constructor initialize <see cref="UIRangeSlider"/> base properties.
    /// </summary>
    public UIRangeSlider()
      : base()
    {
      Unloaded += OnUnloaded;
    }

    #endregion

    #region methods

    private bool _IsValueChangingLocked = true;
    private bool _IsLockChangedNotifications = true;

    protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
    { }

    public void Dispose()
    {
      // The unload cleanup runs on the control's dispatcher thread, because Dispose may be called
      // from another thread.
      Dispatcher?.Invoke(new Action(() =>
      {
        Unloaded -= OnUnloaded;
        // Calls the unload hook once directly after detaching it, so that derived cleanup runs
        // even if Unloaded never fires.
        OnUnloaded(this, null);
      }));
    }

    /// <summary>
    /// Method is called when the control template is applied.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Handlers from a previously applied template are detached before looking up new parts. This
      // stops repeated template application from attaching the same handler twice.
      if (_ValueThumb != null)
      {
        _ValueThumb.DragDelta -= ValueThumbOnDragDelta;
        _ValueThumb.KeyDown -= ValueThumbOnKeyDown;
        _ValueThumb = null;
      }

      if (_SecondValueThumb != null)
      {
        _SecondValueThumb.DragDelta -= SecondValueThumbOnDragDelta;
        _SecondValueThumb.KeyDown -= SecondValueThumbOnKeyDown;
        _SecondValueThumb = null;
      }

      if (_MiddleThumb != null)
      {
        _MiddleThumb.DragDelta -= MiddleThumbOnDragDelta;
      }
      _MiddleThumb = null;

      if (_DecreaseButton != null)
      {
        _DecreaseButton.Click -= DecreaseButtonOnClick;
      }
      _DecreaseButton = null;

      if (_IncreaseButton != null)
      {
        _IncreaseButton.Click -= IncreaseButtonOnClick;
      }
      _IncreaseButton = null;

      _Grid = null;

      // The template parts are looked up only after the template has been applied.
      ApplyTemplate();

      _Grid = GetTemplateChild(GRID_NAME) as Grid;
      if (_Grid != null)
      {
        // The columns are found by Name among the grid's column definitions, because column
        // definitions are not template children.
        _DecreaseField = _Grid.ColumnDefinitions.FirstOrDefault(cp => cp.Name == DECREASE_FIELD_NAME);
        _IncreaseField = _Grid.ColumnDefinitions.FirstOrDefault(cp => cp.Name == INCREASE_FIELD_NAME);
        _ThumbField = _Grid.ColumnDefinitions.FirstOrDefault(cp => cp.Name == THUMB_FIELD_NAME);

        _DecreaseButton = GetTemplateChild(DECREASE_BUTTON_NAME) as RepeatButton;
        _IncreaseButton = GetTemplateChild(INCREASE_BUTTON_NAME) as RepeatButton;

        _ValueThumb = GetTemplateChild(VALUE_THUMB_NAME) as Thumb;
        _MiddleThumb = GetTemplateChild(MIDDLE_THUMB_NAME) as Thumb;
        _SecondValueThumb = GetTemplateChild(SECOND_VALUE_THUMB_NAME) as Thumb;

        // Drag and key handlers are wired only when all three thumbs exist. A template that lacks
        // any one of them gets no thumb interaction.
        if (_ValueThumb != null && _SecondValueThumb != null && _MiddleThumb != null)
        {
          _ValueThumb.DragDelta += ValueThumbOnDragDelta;
          _SecondValueThumb.DragDelta += SecondValueThumbOnDragDelta;
          _MiddleThumb.DragDelta += MiddleThumbOnDragDelta;

          _ValueThumb.KeyDown += ValueThumbOnKeyDown;
          _SecondValueThumb.KeyDown += SecondValueThumbOnKeyDown;
        }

        if (_DecreaseButton != null && _IncreaseButton != null)
        {
          _DecreaseButton.Click += DecreaseButtonOnClick;
          _IncreaseButton.Click += IncreaseButtonOnClick;
        }

        // Brings the column widths in line with the current values as soon as the new template is
        // applied.
        UpdateFields();
      }
    }

    protected override void OrderedValuesCoercion()
    {
      // Column updates stay suppressed from construction until the first ordered-values coercion
      // has run. After that they stay enabled.
      _IsLockChangedNotifications = false;
      base.OrderedValuesCoercion();
    }

    protected override void OnValueChanged(double oldValue, double newValue)
    {
      base.OnValueChanged(oldValue, newValue);

      // Value changes caused by a limit change skip this update, because the limit handler updates
      // the layout itself afterward.
      if (!_IsLockChangedNotifications && !_DeferredUpdate)
      {
        UpdateFields();
      }

      // AreValuesEqual is refreshed on every change, including changes made while layout updates
      // are suppressed.
      SetValue(AreValuesEqualProperty, Value.Equals(SecondValue));
    }

    protected override void OnSecondValueChanged(double oldValue, double newValue)
    {
      base.OnSecondValueChanged(oldValue, newValue);

      if (!_IsLockChangedNotifications && !_DeferredUpdate)
      {
        UpdateFields();
      }

      SetValue(AreValuesEqualProperty, SecondValue.Equals(Value));
    }

    protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
    {
      // The flag stops OnValueChanged and OnSecondValueChanged from relaying out while the base
      // class adjusts the values to the new limit. Layout is then updated once after that
      // adjustment.
      _DeferredUpdate = true;
      base.OnMinimumChanged(oldMinimum, newMinimum);
      if (!_IsLockChangedNotifications)
      {
        UpdateFields();
      }
      // The flag has to be cleared after the update. If it stayed set, later value changes would
      // stop updating the columns.
      _DeferredUpdate = false;
    }

    protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
    {
      _DeferredUpdate = true;
      base.OnMaximumChanged(oldMaximum, newMaximum);
      if (!_IsLockChangedNotifications)
      {
        UpdateFields();
      }
      _DeferredUpdate = false;
    }

    protected override void OnGotMouseCapture(MouseEventArgs e)
    {
      base.OnGotMouseCapture(e);
      // Mouse capture marks the span of a drag. Capture starts it, and losing capture ends it.
      SetIsValueChanging(true);
    }

    protected override void OnLostMouseCapture(MouseEventArgs e)
    {
      base.OnLostMouseCapture(e);
      SetIsValueChanging(false);
    }

    /// <summary>
    /// IsValueChanging may change only through this method. The coercion callback returns the
    /// current value while the lock flag is set, so outside callers cannot change it.
    /// </summary>
    private void SetIsValueChanging(bool value)
    {
      _IsValueChangingLocked = false;
      SetValue(IsValueChangingProperty, value);
      _IsValueChangingLocked = true;
    }

    private void ValueThumbOnDragDelta(object sender, DragDeltaEventArgs e)
    {
      // Converts the horizontal pixel drag into value units by scaling with the value span over
      // the grid width. Example: Minimum 0, Maximum 100, grid 200 px wide, a drag of +10 px adds 5
      // to Value. A grid with zero ActualWidth gives an infinite or NaN result.
      double calculatedValue = Value + ((Maximum - Minimum) * e.HorizontalChange / _Grid.ActualWidth);
      if (IsSnapToTickEnabled)
      {
        // Ticks are multiples of TickFrequency counted from zero, not from Minimum. A
        // TickFrequency of zero makes this division yield infinity or NaN.
        double roughlyCalculatedTickValue = calculatedValue / TickFrequency;
        if (e.HorizontalChange > 0)
        {
          // When moving right, snapping rounds down to the nearest tick, and Value changes only
          // once that tick passes the current value. The thumb therefore stays put until the
          // pointer crosses the next tick. Example: TickFrequency 10, Value 20, calculated 27
          // snaps to 20, so nothing changes; calculated 31 snaps to 30.
          double calculatedTickValue = Math.Floor(roughlyCalculatedTickValue) * TickFrequency;
          if (calculatedTickValue > Value)
          {
            Value = CoerceValue(calculatedTickValue);
          }
        }
        else if (e.HorizontalChange < 0)
        {
          // When moving left, snapping rounds up, so the thumb moves only after the pointer
          // crosses the next lower tick. Example: TickFrequency 10, Value 20, calculated 14 snaps
          // to 20 with no change; calculated 9 snaps to 10.
          double calculatedTickValue = Math.Ceiling(roughlyCalculatedTickValue) * TickFrequency;
          if (calculatedTickValue < Value)
          {
            Value = CoerceValue(calculatedTickValue);
          }
        }
      }
      else
      {
        Value = CoerceValue(calculatedValue);
      }
    }

    private void SecondValueThumbOnDragDelta(object sender, DragDeltaEventArgs e)
    {
      double calculatedValue = SecondValue + ((Maximum - Minimum) * e.HorizontalChange / _Grid.ActualWidth);
      if (IsSnapToTickEnabled)
      {
        // Uses the same snapping rule as the first thumb, applied to SecondValue.
        double roughlyCalculatedTickValue = calculatedValue / TickFrequency;
        if (e.HorizontalChange > 0)
        {
          double calculatedTickValue = Math.Floor(roughlyCalculatedTickValue) * TickFrequency;
          if (calculatedTickValue > SecondValue)
          {
            SecondValue = CoerceSecondValue(calculatedTickValue);
          }
        }
        else if (e.HorizontalChange < 0)
        {
          double calculatedTickValue = Math.Ceiling(roughlyCalculatedTickValue) * TickFrequency;
          if (calculatedTickValue < SecondValue)
          {
            SecondValue = CoerceSecondValue(calculatedTickValue);
          }
        }
      }
      else
      {
        SecondValue = CoerceSecondValue(calculatedValue);
      }
    }

    private void MiddleThumbOnDragDelta(object sender, DragDeltaEventArgs e)
    {
      // The leading end moves first and the trailing end follows by the same distance the leading
      // end actually moved after snapping and coercion. This keeps the gap between the ends
      // unchanged unless the leading end hits a limit. If the trailing end is moved first,
      // coercion against the old leading end can clamp it.
      if (e.HorizontalChange > 0)
      {
        double previuosSecondValue = SecondValue;
        SecondValueThumbOnDragDelta(sender, e);
        // Shifts Value by the real change in SecondValue rather than by the raw drag. A snapped
        // drag that leaves SecondValue unchanged therefore leaves Value unchanged too.
        Value = CoerceValue(Value + SecondValue - previuosSecondValue);
      }
      else if (e.HorizontalChange < 0)
      {
        double previuosValue = Value;
        ValueThumbOnDragDelta(sender, e);
        // Shifts SecondValue by the real change in Value, which mirrors the rightward case.
        SecondValue = CoerceSecondValue(SecondValue + Value - previuosValue);
      }
    }

    private void DecreaseButtonOnClick(object sender, RoutedEventArgs e)
    {
      // The decrease button always moves the lower end, Value, by LargeChange. With snapping on,
      // the result is rounded down to a tick. Example: Value 23, LargeChange 5, TickFrequency 10
      // gives 18, which becomes 10.
      if (IsSnapToTickEnabled)
      {
        double calculatedValue = Value - LargeChange;
        double roughlyCalculatedTickValue = calculatedValue / TickFrequency;
        double calculatedTickValue = Math.Floor(roughlyCalculatedTickValue) * TickFrequency;
        Value = CoerceValue(calculatedTickValue);
      }
      else
      {
        // Without snapping, the new value is assigned directly, and any clamping is left to the
        // property's own coercion.
        Value -= LargeChange;
      }
    }

    private void IncreaseButtonOnClick(object sender, RoutedEventArgs e)
    {
      // The increase button always moves the upper end, SecondValue. With snapping on, the result
      // is rounded up to a tick. Example: SecondValue 72, LargeChange 5, TickFrequency 10 gives
      // 77, which becomes 80.
      if (IsSnapToTickEnabled)
      {
        double calculatedValue = SecondValue + LargeChange;
        double roughlyCalculatedTickValue = calculatedValue / TickFrequency;
        double calculatedTickValue = Math.Ceiling(roughlyCalculatedTickValue) * TickFrequency;
        SecondValue = CoerceSecondValue(calculatedTickValue);
      }
      else
      {
        SecondValue += LargeChange;
      }
    }

    private void ValueThumbOnKeyDown(object sender, KeyEventArgs e)
    {
      double? delta = null;
      switch (e.Key)
      {
      case Key.Left:
      case Key.Down:
        delta = -SmallChange;
        break;
      case Key.Right:
      case Key.Up:
        delta = +SmallChange;
        break;
      case Key.PageUp:
        delta = +LargeChange;
        break;
      case Key.PageDown:
        delta = -LargeChange;
        break;
      case Key.Home:
        // Home and End are stored as deltas so that every key goes through the single assignment
        // below. The result is that Value lands exactly on Minimum or Maximum.
        delta = Minimum - Value;
        break;
      case Key.End:
        delta = Maximum - Value;
        break;
      }
      if (delta.HasValue)
      {
        // Keyboard steps are never snapped to ticks, even when IsSnapToTickEnabled is set.
        Value += delta.Value;
        // The key is marked handled only when it is one of the keys listed above, so other keys
        // still bubble up.
        e.Handled = true;
      }
    }

    private void SecondValueThumbOnKeyDown(object sender, KeyEventArgs e)
    {
      double? delta = null;
      switch (e.Key)
      {
      case Key.Left:
      case Key.Down:
        delta = -SmallChange;
        break;
      case Key.Right:
      case Key.Up:
        delta = +SmallChange;
        break;
      case Key.PageUp:
        delta = +LargeChange;
        break;
      case Key.PageDown:
        delta = -LargeChange;
        break;
      case Key.Home:
        // Home and End move SecondValue to Minimum or Maximum in the same way as the first thumb.
        delta = Minimum - SecondValue;
        break;
      case Key.End:
        delta = Maximum - SecondValue;
        break;
      }
      if (delta.HasValue)
      {
        SecondValue += delta.Value;
        e.Handled = true;
      }
    }

    private void UpdateFields()
    {
      // A NaN limit would give NaN column widths, so the layout is left untouched until both
      // limits are numbers.
      if (Double.IsNaN(Minimum) || Double.IsNaN(Maximum))
      {
        return;
      }

      if (_DecreaseField != null && _ThumbField != null && _IncreaseField != null)
      {
        // When the range is empty, the thumb column takes the whole grid width and the grid is
        // disabled, since no value can move.
        if (Minimum.Equals(Maximum))
        {
          _DecreaseField.Width = new GridLength(0.0);
          _ThumbField.Width = new GridLength(_Grid.ActualWidth);
          _IncreaseField.Width = new GridLength(0.0);
          _Grid.IsEnabled = false;
        }
        else
        {
          // The three star columns are sized by value distance, so their share of the grid matches
          // the positions. Example: Minimum 0, Value 20, SecondValue 50, Maximum 100 gives weights
          // 20 : 30 : 50. Math.Max keeps each weight non-negative if the values are briefly out of
          // order.
          _DecreaseField.Width = new GridLength(Math.Max(0.0, Value - Minimum), GridUnitType.Star);
          _ThumbField.Width = new GridLength(Math.Max(0.0, SecondValue - Value), GridUnitType.Star);
          _IncreaseField.Width = new GridLength(Math.Max(0.0, Maximum - SecondValue), GridUnitType.Star);
          _Grid.IsEnabled = true;
        }
      }
    }
    #endregion

    #region auxiliary

    #region enumerations

    /// <summary>
    /// Predefined layers for view.
    /// </summary>
    public enum LayerDefault
    {
      BgFill,
      BgKnobFill,
      BgKnobStroke,
      Txt,
    }

    /// <summary>
    /// Predefined spacings for slider layout.
    /// </summary>
    public enum Spacing
    {
      MinHeight,
      LeftLabelPadding,
      RightLabelPadding,
    }

    #endregion

    #region dependency properties

    /// <summary>
    /// Gets <seealso cref="IsValueChanging"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsValueChangingProperty = DependencyProperty.Register(
      "IsValueChanging",
      typeof(bool),
      typeof(UIRangeSlider),
      new FrameworkPropertyMetadata(
        false,
        FrameworkPropertyMetadataOptions.None,
        null,
        (o, value) =>
        {
          UIRangeSlider _this = (UIRangeSlider)o;
          // While locked, any SetValue on IsValueChanging resolves to the present value, which
          // keeps the property read-only for callers.
          return _this._IsValueChangingLocked ? _this.IsValueChanging : value;
        }
      )
    );

      /// <summary>
      /// Gets <seealso cref="AreValuesEqual"/> dependency property.
      /// Defines that all thumbs are on the same position.
      /// </summary>
      public static readonly DependencyProperty AreValuesEqualProperty = DependencyProperty.Register(
      "AreValuesEqual",
      typeof(bool),
      typeof(UIRangeSlider),
      new PropertyMetadata(false)
    );

    /// <summary>
    /// Gets <seealso cref="BottomLeftLabel"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty BottomLeftLabelProperty = DependencyProperty.Register(
      "BottomLeftLabel",
      typeof(object),
      typeof(UIRangeSlider),
      new FrameworkPropertyMetadata(
        null,
        FrameworkPropertyMetadataOptions.AffectsMeasure
      )
    );

    /// <summary>
    /// Gets <seealso cref="IsSnapToTickEnabled"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsSnapToTickEnabledProperty = DependencyProperty.Register(
      "IsSnapToTickEnabled",
      typeof(bool),
      typeof(UIRangeSlider),
      new PropertyMetadata(false)
    );

    /// <summary>
    /// Gets <seealso cref="IsTickLabelVisible"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsTickLabelVisibleProperty = DependencyProperty.Register(
      "IsTickLabelVisible",
      typeof(bool),
      typeof(UIRangeSlider),
      new PropertyMetadata(false)
    );

      /// <summary>
      /// Gets <seealso cref="TickFrequency"/> dependency property.
      /// </summary>
      public static readonly DependencyProperty TickFrequencyProperty = DependencyProperty.Register(
      "TickFrequency",
      typeof(double),
      typeof(UIRangeSlider),
      new FrameworkPropertyMetadata(
        1.0,
        FrameworkPropertyMetadataOptions.AffectsArrange
      )
    );

    /// <summary>
    /// Gets <seealso cref="TickPlacement"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty TickPlacementProperty = DependencyProperty.Register(
      "TickPlacement",
      typeof(TickPlacement),
      typeof(UIRangeSlider),
      new FrameworkPropertyMetadata(
        TickPlacement.None,
        FrameworkPropertyMetadataOptions.AffectsArrange
      )
    );

    /// <summary>
    /// Gets <seealso cref="Ticks"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty TicksProperty = DependencyProperty.Register(
      "Ticks",
      typeof(DoubleCollection),
      typeof(UIRangeSlider),
      new FrameworkPropertyMetadata(
        null,
        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault |
        FrameworkPropertyMetadataOptions.AffectsArrange
      )
    );

    /// <summary>
    /// Gets <seealso cref="TopRightLabel"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty TopRightLabelProperty = DependencyProperty.Register(
      "TopRightLabel",
      typeof(object),
      typeof(UIRangeSlider),
      new FrameworkPropertyMetadata(
        null,
        FrameworkPropertyMetadataOptions.AffectsMeasure
      )
    );

    #endregion

    #region converters

    /// <summary>
    /// Gets a multi-binding converter that is used for default thumb margin interpretation in a pair mode.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static IMultiValueConverter ThumbMarginConverter { get; } = new ThumbMargin();

    #region nested private types

    private sealed class ThumbMargin : IMultiValueConverter
    {
      #region IMultiValueConverter implementation

      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
        // Expects exactly three values: the base margin, then whether the first thumb is under the
        // mouse, then whether the second thumb is under the mouse. Any other input leaves the
        // target unchanged.
        if (values == null || values == DependencyProperty.UnsetValue || values.Length != 3)
        {
          return Binding.DoNothing;
        }

        object baseThumbMarginObject = values[0];
        object valueThumbUnderMouseObject = values[1];
        object secondValueThumbUnderMouseObject = values[2];

        // The exact type is checked so that unset or mistyped binding values also leave the target
        // unchanged.
        if (baseThumbMarginObject == null || baseThumbMarginObject.GetType() != typeof(Thickness) ||
            valueThumbUnderMouseObject == null || valueThumbUnderMouseObject.GetType() != typeof(bool) ||
            secondValueThumbUnderMouseObject == null || secondValueThumbUnderMouseObject.GetType() != typeof(bool)) 
        {
          return Binding.DoNothing;
        }

        Thickness baseThumbMargin = (Thickness)values[0];
        var valueThumbUnderMouse = (bool)values[1];
        var secondValueThumbUnderMouse = (bool)values[2];

        Thickness calculatedThumbMargin = baseThumbMargin;
        string parameterAs = parameter as string;
        // The "second" parameter shrinks the right margin. Any other parameter shrinks the left
        // margin. Each flag that is true takes off 1, so the margin shrinks by 2 when both flags
        // are true.
        if(!string.IsNullOrEmpty(parameterAs) && parameterAs == "second")
        {
          if (valueThumbUnderMouse)
          {
            calculatedThumbMargin = new Thickness(
              calculatedThumbMargin.Left,
              calculatedThumbMargin.Top,
              calculatedThumbMargin.Right - 1,
              calculatedThumbMargin.Bottom);
          }

          if (secondValueThumbUnderMouse)
          {
            calculatedThumbMargin = new Thickness(
              calculatedThumbMargin.Left,
              calculatedThumbMargin.Top,
              calculatedThumbMargin.Right - 1,
              calculatedThumbMargin.Bottom);
          }
        }
        else
        {
          if (valueThumbUnderMouse)
          {
            calculatedThumbMargin = new Thickness(
              calculatedThumbMargin.Left - 1,
              calculatedThumbMargin.Top,
              calculatedThumbMargin.Right,
              calculatedThumbMargin.Bottom);
          }

          if (secondValueThumbUnderMouse)
          {
            calculatedThumbMargin = new Thickness(
              calculatedThumbMargin.Left - 1,
              calculatedThumbMargin.Top,
              calculatedThumbMargin.Right,
              calculatedThumbMargin.Bottom);
          }
        }

        return calculatedThumbMargin;
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
        throw new NotSupportedException();
      }

      #endregion
    }

    #endregion

    #endregion

    #endregion
  }
}
