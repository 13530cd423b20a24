using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  /// <summary>
  /// UIPopOver.
  /// </summary>
  [TemplatePart(Name = ASSISTANT_NAME, Type = typeof(UIAssistent))]
  public class UIPopOver : UIArea
  {
    #region Private Fields

    /// <summary>
    /// AutomationId of close button.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public const string AUTOMATIONID_CLOSE_BUTTON = "UIPopOverCloseButton";

    /// <summary>
    /// Assistant name.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal const string ASSISTANT_NAME = "PART_Assistant";

    private UIAssistent _Assistant;
    private DependencyPropertyChangedNotifier<UIAssistent, bool> _AssistantAnimationActiveChangedNotifier;

    #endregion Private Fields

    #region Public Constructors

    /// <summary>
    /// Static constructor.
    /// </summary>
    static UIPopOver()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UIPopOver), new FrameworkPropertyMetadata(typeof(UIPopOver)));

      FrameworkElement.WidthProperty.OverrideMetadata(typeof(UIPopOver), new FrameworkPropertyMetadata(double.NaN, null, CoerceWidthValue));

      FrameworkElement.HorizontalAlignmentProperty.OverrideMetadata(typeof(UIPopOver), new FrameworkPropertyMetadata(HorizontalAlignment.Center, null, CoerceHorizontalAlignmentValue));
    }

    #endregion Public Constructors

    /// <summary>
    /// Same lock pattern for Width: while true, CoerceWidthValue keeps the current width, so only
    /// SetWidth can change it.
    /// </summary>
    private bool _IsWidthLocked = true;

    #region Automated Layout

    public enum LayerDefault : int
    {
      BgStroke,
      Icn
    }

    public enum Spacing : int
    {
      Padding,
      EmptyHeaderPadding
    }

    #endregion Automated Layout

    #region CloseCommand Property

    /// <summary>
    /// Executed when close .
    /// </summary>
    public static readonly DependencyProperty CloseCommandProperty = DependencyProperty.Register(
      "CloseCommand",
      typeof(System.Windows.Input.ICommand),
      typeof(UIPopOver),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Executed when close .
    /// </summary>
    public System.Windows.Input.ICommand CloseCommand
    {
      get
      {
        return (System.Windows.Input.ICommand)GetValue(CloseCommandProperty);
      }
      set
      {
        SetValue(CloseCommandProperty, value);
      }
    }

    #endregion CloseCommand Property

    #region CloseCommandParameter Property

    /// <summary>
    /// Parameter for CloseCommand.
    /// </summary>
    public static readonly DependencyProperty CloseCommandParameterProperty = DependencyProperty.Register(
      "CloseCommandParameter",
      typeof(object),
      typeof(UIPopOver),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Parameter for CloseCommand.
    /// </summary>
    public object CloseCommandParameter
    {
      get
      {
        return GetValue(CloseCommandParameterProperty);
      }
      set
      {
        SetValue(CloseCommandParameterProperty, value);
      }
    }

    #endregion CloseCommandParameter Property

    #region Mode Property

    /// <summary>
    /// Identifies the <see cref="Mode"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(
      "Mode",
      typeof(EUIPopOverModes),
      typeof(UIPopOver),
      new FrameworkPropertyMetadata(EUIPopOverModes.Assistant, FrameworkPropertyMetadataOptions.AffectsMeasure));

    /// <summary>
    /// Gets or sets the mode.
    /// </summary>
    [System.ComponentModel.Category("UI"), System.ComponentModel.Description("Mode.")]
    public EUIPopOverModes Mode
    {
      get
      {
        return (EUIPopOverModes)GetValue(ModeProperty);
      }
      set
      {
        SetValue(ModeProperty, value);
      }
    }

    #endregion Mode Property

    #region RasterColumns Property

    /// <summary>
    /// Identifies the <see cref="RasterColumns"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty RasterColumnsProperty = DependencyProperty.Register(
      "RasterColumns",
      typeof(byte),
      typeof(UIPopOver),
      new FrameworkPropertyMetadata((byte)12, FrameworkPropertyMetadataOptions.AffectsMeasure));

    /// <summary>
    /// Gets or sets the number of columns.
    /// </summary>
    [System.ComponentModel.Category("UI"), System.ComponentModel.Description("Gets or sets the number of columns.")]
    public byte RasterColumns
    {
      get
      {
        return (byte)GetValue(RasterColumnsProperty);
      }
      set
      {
        SetValue(RasterColumnsProperty, value);
      }
    }

    #endregion RasterColumns Property

    #region AssistantContent Property

    /// <summary>
    /// An assistant's content
    /// </summary>
    public static readonly DependencyProperty AssistantContentProperty = DependencyProperty.Register(
      "AssistantContent",
      typeof(object),
      typeof(UIPopOver),
      new PropertyMetadata(null));

    /// <summary>
    /// An assistant's content
    /// </summary>
    public object AssistantContent
    {
      get
      {
        return GetValue(AssistantContentProperty);
      }
      set
      {
        SetValue(AssistantContentProperty, value);
      }
    }

    #endregion AssistantContent Property

    #region AssistantHeader Property

    /// <summary>
    /// An assistant's header 
    /// If assistant's header is empty, the assistant's header is not rendered
    /// and paddings is set to zero.
    /// </summary>
    public static readonly DependencyProperty AssistantHeaderProperty = DependencyProperty.Register(
      "AssistantHeader",
      typeof(string),
      typeof(UIPopOver),
      new PropertyMetadata(null));

    /// <summary>
    /// An assistant's header 
    /// If assistant's header is empty, the assistant's header is not rendered
    /// and paddings is set to zero.
    /// </summary>
    public string AssistantHeader
    {
      get
      {
        return (string)GetValue(AssistantHeaderProperty);
      }
      set
      {
        SetValue(AssistantHeaderProperty, value);
      }
    }

    #endregion AssistantHeader Property

    #region IsAssistantExpanded Property

    /// <summary>
    /// A flag that indicates the open state of the assistant.
    /// </summary>
    public static readonly DependencyProperty IsAssistantExpandedProperty = DependencyProperty.Register(
      "IsAssistantExpanded",
      typeof(bool),
      typeof(UIPopOver),
      new FrameworkPropertyMetadata
      (false,
       FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsMeasure));

    /// <summary>
    /// A flag that indicates the open state of the assistant.
    /// </summary>
    public bool IsAssistantExpanded
    {
      get
      {
        return (bool)GetValue(IsAssistantExpandedProperty);
      }
      set
      {
        SetValue(IsAssistantExpandedProperty, value);
      }
    }

    #endregion IsAssistantExpanded Property

    #region IsAssistantVisibilityAnimationActive Property

    /// <summary>
    /// A flag that indicates whether the visibility animation of the assistant is active.
    /// </summary>
    public static readonly DependencyProperty IsAssistantVisibilityAnimationActiveProperty = DependencyProperty.Register(
      "IsAssistantVisibilityAnimationActive",
      typeof(bool),
      typeof(UIPopOver),
      new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, null, (o, value) => ((UIPopOver)o)._IsAssistantVisibilityAnimationActiveLocked ? ((UIPopOver)o).IsAssistantVisibilityAnimationActive : value));

    /// <summary>
    /// A flag that indicates whether the visibility animation of the assistant is active.
    /// </summary>
    public bool IsAssistantVisibilityAnimationActive
    {
      get
      {
        return (bool)GetValue(IsAssistantVisibilityAnimationActiveProperty);
      }
      set
      {
        // The setter exists for the property's public shape only and always throws; internal
        // writes go through SetIsAssistantVisibilityAnimationActive instead.
        throw new Exception($"An attempt to modify read-only property {nameof(IsAssistantVisibilityAnimationActive)}");
      }
    }

    /// <summary>
    /// While true, the coercion callback hands back the current value, so any SetValue from outside
    /// (style, binding, setter) is rejected. Only SetIsAssistantVisibilityAnimationActive opens the
    /// lock for its own write.
    /// </summary>
    private bool _IsAssistantVisibilityAnimationActiveLocked = true;

    #endregion IsAssistantVisibilityAnimationActive Property

    #region AssistantContentTemplate Property

    /// <summary>
    /// The ContentTemplate for the content presented by this <see cref="UIPopOver"/> element.
    /// </summary>
    public static readonly DependencyProperty AssistantContentTemplateProperty = DependencyProperty.Register(
      "AssistantContentTemplate",
      typeof(DataTemplate),
      typeof(UIPopOver),
      new PropertyMetadata(null));

    /// <summary>
    /// The ContentTemplate for the content presented by this <see cref="UIPopOver"/> element.
    /// </summary>
    public DataTemplate AssistantContentTemplate
    {
      get { return (DataTemplate)GetValue(AssistantContentTemplateProperty); }
      set { SetValue(AssistantContentTemplateProperty, value); }
    }

    #endregion AssistantContentTemplate Property

    #region AssistantContentTemplateSelector Property

    /// <summary>
    /// Identifies for the <see
    /// cref="P:System.Windows.Controls.ItemsControl.ItemTemplateSelector"
    /// /> dependency property.
    /// </summary>
    public static readonly DependencyProperty AssistantContentTemplateSelectorProperty =
      DependencyProperty.Register(
        "AssistantContentTemplateSelector",
        typeof(DataTemplateSelector),
        typeof(UIPopOver),
        new PropertyMetadata(null));

    /// <summary>
    /// Gets or sets the custom logic for choosing
    /// a template to apply to the content.
    /// </summary>
    /// <returns>
    /// A template selector that contains custom
    /// logic for choosing a template to apply to a content object.
    /// </returns>
    public DataTemplateSelector AssistantContentTemplateSelector
    {
      get { return (DataTemplateSelector)GetValue(AssistantContentTemplateSelectorProperty); }
      set { SetValue(AssistantContentTemplateSelectorProperty, value); }
    }

    #endregion AssistantContentTemplateSelector Property

    #region AssistantVisibility Property

    /// <summary>
    /// Gets/sets the visibility of assistant
    /// </summary>
    public static readonly DependencyProperty AssistantVisibilityProperty = DependencyProperty.Register(
      "AssistantVisibility",
      typeof(Visibility),
      typeof(UIPopOver),
      new PropertyMetadata(Visibility.Collapsed));

    /// <summary>
    /// Gets/sets the visibility of assistant
    /// </summary>
    public Visibility AssistantVisibility
    {
      get { return (Visibility)GetValue(AssistantVisibilityProperty); }
      set { SetValue(AssistantVisibilityProperty, value); }
    }

    #endregion AssistantVisibility Property

    #region Protected Methods

    /// <summary>
    /// Is called once the visual tree is ready.
    /// </summary>
    protected override void Initialize()
    {
      base.Initialize();

      // The assistant part is looked up only in Assistant mode, so other modes need no
      // PART_Assistant in the template. Mode is read once here; changing it later does not set the
      // part up or tear it down until the template is applied again.
      if (Mode == EUIPopOverModes.Assistant)
      {
        // A missing or wrongly typed part throws, so the null check below never sees null on this
        // path.
        _Assistant = GetTemplateChild(ASSISTANT_NAME) as UIAssistent ?? throw UIExceptions.ThrowUITemplateKeyException(ASSISTANT_NAME, typeof(UIAssistent), null);

        if (_Assistant != null)
        {
          BindingOperations.SetBinding(_Assistant, ContentControl.ContentProperty, new Binding { Source = this, Path = new PropertyPath(AssistantContentProperty), Mode = BindingMode.OneWay });
          BindingOperations.SetBinding(_Assistant, UIAssistent.HeaderProperty, new Binding { Source = this, Path = new PropertyPath(AssistantHeaderProperty), Mode = BindingMode.OneWay });
          // IsExpanded is the only two-way link, so expanding or collapsing inside the assistant
          // writes back to IsAssistantExpanded, which itself binds two-way by default.
          BindingOperations.SetBinding(_Assistant, UIAssistent.IsExpandedProperty, new Binding { Source = this, Path = new PropertyPath(IsAssistantExpandedProperty), Mode = BindingMode.TwoWay });
          BindingOperations.SetBinding(_Assistant, ContentControl.ContentTemplateProperty, new Binding { Source = this, Path = new PropertyPath(AssistantContentTemplateProperty), Mode = BindingMode.OneWay });
          BindingOperations.SetBinding(_Assistant, ContentControl.ContentTemplateSelectorProperty, new Binding { Source = this, Path = new PropertyPath(AssistantContentTemplateSelectorProperty), Mode = BindingMode.OneWay });

          // The notifier is created only once. It is disposed and nulled in Release, which lets
          // the next Initialize attach it to the new assistant instance.
          if (_AssistantAnimationActiveChangedNotifier == null)
          {
            _AssistantAnimationActiveChangedNotifier = new DependencyPropertyChangedNotifier<UIAssistent, bool>(_Assistant, UIAssistent.IsVisibilityAnimationActiveProperty);
            _AssistantAnimationActiveChangedNotifier.ValueChanged += AssistantAnimationActiveChanged;
          }
        }
      }
    }

    /// <summary>
    /// Is called once the visual tree released.
    /// </summary>
    protected override void Release()
    {
      // Bindings and the notifier are torn down before the reference is dropped, so the old
      // template part stops pushing values into this control after a template swap.
      if (_Assistant != null)
      {        
        BindingOperations.ClearBinding(_Assistant, ContentControl.ContentProperty);
        BindingOperations.ClearBinding(_Assistant, ContentControl.ContentProperty);
        BindingOperations.ClearBinding(_Assistant, UIAssistent.HeaderProperty);
        BindingOperations.ClearBinding(_Assistant, UIAssistent.IsExpandedProperty);
        BindingOperations.ClearBinding(_Assistant, UIAssistent.IsVisibilityAnimationActiveProperty);
        BindingOperations.ClearBinding(_Assistant, ContentControl.ContentTemplateProperty);
        BindingOperations.ClearBinding(_Assistant, ContentControl.ContentTemplateSelectorProperty);

        if (_AssistantAnimationActiveChangedNotifier != null)
        {
          _AssistantAnimationActiveChangedNotifier.ValueChanged -= AssistantAnimationActiveChanged;
          _AssistantAnimationActiveChangedNotifier.Dispose();
          _AssistantAnimationActiveChangedNotifier = null;
        }

        _Assistant = null;
      }

      base.Release();
    }

    /// <summary>
    /// Gets the layout layer layout area of a container if it in items persenters state (has parent UIItemsControl).
    /// </summary>
    /// <param name="initial">
    /// Initial value for process. If null the default value is using
    /// </param>
    /// <returns>
    /// Layout area implementation
    /// </returns>
    protected override EUILayoutAreaType GetItemsLayoutArea(EUILayoutAreaType? initial = null)
    {
      // If the caller passes no starting value, the layout area attached to this element is used.
      // The PopOver flag is then added on top, keeping any flags already set.
      EUILayoutAreaType ret = initial ?? UISettings.GetLayoutArea(this);

      return ret.SetFlags(EUILayoutAreaType.PopOver);
    }

    #endregion Protected Methods

    #region Private Methods

    /// <summary>
    /// The one path allowed to change Width. It opens the lock for the write and closes it again,
    /// so later outside assignments go on being coerced back.
    /// </summary>
    private void SetWidth(double value)
    {
      _IsWidthLocked = false;
      SetValue(FrameworkElement.WidthProperty, value);
      _IsWidthLocked = true;
    }

    /// <summary>
    /// Returns the current Width while locked, which turns any outside width assignment into a
    /// no-op.
    /// </summary>
    private static object CoerceWidthValue(DependencyObject o, object value)
    {
      return ((UIPopOver)o)._IsWidthLocked ? ((UIPopOver)o).Width : value;
    }

    /// <summary>
    /// Stretch would let the parent decide the width, which clashes with the locked width. It is
    /// swapped for Center with a trace warning rather than throwing, so templates and styles that
    /// set Stretch still load.
    /// </summary>
    private static object CoerceHorizontalAlignmentValue(DependencyObject o, object value)
    {
      if ((HorizontalAlignment)value == HorizontalAlignment.Stretch)
      {
        System.Diagnostics.Trace.TraceWarning($"Set HorizontalAlignment to \'{HorizontalAlignment.Stretch}\' is not allowed, because width of {nameof(UIPopOver)} is defined by {nameof(RasterColumns)}. Target element is \'{o}\'; target property is \'{nameof(HorizontalAlignment)}\'.");
        return HorizontalAlignment.Center;
      }
      return value;
    }

    /// <summary>
    /// The property counts as read-only, so every internal write has to come through here. The lock
    /// is dropped for one SetValue and put back straight after, so the coercion callback passes
    /// this value through.
    /// </summary>
    private void SetIsAssistantVisibilityAnimationActive(bool value)
    {
      _IsAssistantVisibilityAnimationActiveLocked = false;
      SetValue(IsAssistantVisibilityAnimationActiveProperty, value);
      _IsAssistantVisibilityAnimationActiveLocked = true;
    }

    /// <summary>
    /// Mirrors the assistant's IsVisibilityAnimationActive onto this control, so consumers can
    /// watch the animation state without reaching into the template.
    /// </summary>
    private void AssistantAnimationActiveChanged(object sender, EventArgs e)
    {
      SetIsAssistantVisibilityAnimationActive(((DependencyPropertyChangedNotifier<UIAssistent, bool>)sender).Value);
    }

    #endregion Private Methods
  }
}
