/*
 * Shows or collapses the template's content frame border as IsExpanded changes, and sets the
 * visibility animation timing and easing on that frame. The static constructor overrides the
 * IsExpanded metadata so each change reaches OnIsExpandedChanged. OnApplyTemplate then finds the
 * frame, brings its visibility in line with the current IsExpanded value and attaches the
 * animation settings. IsAnimated and State are handled through their own change callbacks, and
 * Dispose detaches the Unloaded handler on the element's dispatcher thread.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  /// <summary>
  /// Expander control to provide a collapsed content in a scrollable dock area.
  /// </summary>
  [TemplatePart(Name = _CONTENT_FRAME_NAME, Type = typeof(Border))]
  public class UIExpander : Expander, IDisposable
  {
    #region Nested Classes
    public enum LayerDefault
    {
      SubGroupBgFill,
      SubGroupIcn

    };

    public enum Spacing
    {
      ToggleButtonMargin,
      SeparatorMargin,
      Padding,
      Margin
    };
    #endregion Nested Classes
    public const string AUTOMATIONID_EXPBTN = "UIExpanderToggleButton";
    /// <summary>
    /// Template part name looked up in OnApplyTemplate; a template without a Border of this name
    /// makes OnApplyTemplate throw.
    /// </summary>
    private const string _CONTENT_FRAME_NAME = "PART_ContentFrame";
    /// <summary>
    /// Default value of the read-only ActualHeaderHeight property registered below;
    /// ActualHeaderWidth uses the next constant the same way.
    /// </summary>
    private const double _HEADER_HEIGHT = 31.0;
    private const double _HEADER_WIDTH = 31.0;
    /// <summary>
    /// Stays null until OnApplyTemplate runs; while it is null, OnIsExpandedChanged and
    /// AttachAnimation return without doing anything.
    /// </summary>
    private Border _ContentFrame;
    #region Dependency properties
    /// <summary>
    /// Registered read-only, so only code holding this internal key can write the value, for
    /// example the protected setter of ActualHeaderHeight; the public field below exposes it for
    /// reading and binding.
    /// </summary>
    internal static readonly DependencyPropertyKey ActualHeaderHeightPropertyKey = DependencyProperty.RegisterReadOnly("ActualHeaderHeight", typeof(double), typeof(UIExpander),
            new FrameworkPropertyMetadata(_HEADER_HEIGHT, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty ActualHeaderHeightProperty = ActualHeaderHeightPropertyKey.DependencyProperty;

    internal static readonly DependencyPropertyKey ActualHeaderWidthPropertyKey = DependencyProperty.RegisterReadOnly("ActualHeaderWidth", typeof(double), typeof(UIExpander),
            new FrameworkPropertyMetadata(_HEADER_WIDTH, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty ActualHeaderWidthProperty = ActualHeaderWidthPropertyKey.DependencyProperty;

    public static readonly DependencyProperty CanContentScrollProperty = DependencyProperty.Register("CanContentScroll", typeof(bool), typeof(UIExpander),
            new FrameworkPropertyMetadata(true));

    /// <summary>
    /// Defaults to Double.NaN; because of AffectsMeasure, every change invalidates the control's
    /// measure pass.
    /// </summary>
    public static readonly DependencyProperty ContentHeightProperty = DependencyProperty.Register("ContentHeight", typeof(double), typeof(UIExpander),
      new FrameworkPropertyMetadata(Double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure));

    /// <summary>
    /// Registered without metadata, so its default is false, the default value of bool.
    /// </summary>
    public static readonly DependencyProperty HasHeaderSeparatorProperty = DependencyProperty.Register("HasHeaderSeparator", typeof(bool), typeof(UIExpander));

    public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.Register("HeaderBackground", typeof(Brush), typeof(UIExpander),
            new FrameworkPropertyMetadata(Brushes.Transparent));

    /// <summary>
    /// Defaults to true; each change is passed to OnIsAnimatedChanged, which locks the animation
    /// behaviour whenever this is false.
    /// </summary>
    public static readonly DependencyProperty IsAnimatedProperty = DependencyProperty.Register("IsAnimated", typeof(bool), typeof(UIExpander),
      new FrameworkPropertyMetadata(true,
        (d, e) => ((UIExpander)d).OnIsAnimatedChanged((bool)e.NewValue)));

    /// <summary>
    /// Defaults to true; because of AffectsArrange, every change invalidates the arrange pass.
    /// </summary>
    public static readonly DependencyProperty IsShowSeparatorProperty = DependencyProperty.Register("IsShowSeparator", typeof(bool), typeof(UIExpander),
      new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsArrange));

    /// <summary>
    /// Defaults to CanExpandAndCollapse; OnStateChanged adjusts IsExpanded only at the moment State
    /// changes.
    /// </summary>
    public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(EExpanderState), typeof(UIExpander),
            new PropertyMetadata(EExpanderState.CanExpandAndCollapse, OnStateChanged));
    #endregion Dependency properties
    #region Public properties

    /// <summary>
    /// Gets or sets a value of the actual expander header height
    /// </summary>
    [Description("Gets a value of the actual expander header height")]
    [Category("UI")]
    public double ActualHeaderHeight
    {
      get { return (double)GetValue(ActualHeaderHeightProperty); }
      // A read-only dependency property can only be written through its key, so derived classes
      // set the value here rather than through SetValue on the public property.
      protected set { SetValue(ActualHeaderHeightPropertyKey, value); }
    }
    /// <summary>
    /// Gets or sets a value of the actual expander header width
    /// </summary>
    [Description("Gets a value of the actual expander header width")]
    [Category("UI")]
    public double ActualHeaderWidth
    {
      get { return (double)GetValue(ActualHeaderWidthProperty); }
      protected set { SetValue(ActualHeaderWidthPropertyKey, value); }
    }

    /// <summary>
    ///  Gets or sets a value indicating whether scrolling of the content is allowed or not
    /// </summary>
    [Description("Gets or sets a value indicating whether scrolling of the content is allowed or not")]
    [Category("UI")]
    public bool CanContentScroll
    {
      get { return (bool)GetValue(CanContentScrollProperty); }
      set { SetValue(CanContentScrollProperty, value); }
    }

    /// <summary>
    ///  Gets or sets a content height.
    /// </summary>
    [Description("Gets or sets a content height.")]
    [Category("UI")]
    [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
    public double ContentHeight
    {
      get { return (double)GetValue(ContentHeightProperty); }
      set { SetValue(ContentHeightProperty, value); }
    }
    /// <summary>
    /// Gets or sets a value that determines whether a separator between Header and Content is shown or not.
    /// </summary>
    [Description("Gets or sets a value that determines whether a separator between Header and Content is shown or not.")]
    [Category("UI")]
    public bool HasHeaderSeparator
    {
      get { return (bool)GetValue(HasHeaderSeparatorProperty); }
      set { SetValue(HasHeaderSeparatorProperty, value); }
    }

    /// <summary>
    /// Gets or sets a brush that describes the header background of a control
    /// </summary>
    [Description("Gets or sets a brush that describes the header background of a control")]
    [Category("UI")]
    public Brush HeaderBackground
    {
      get { return (Brush)GetValue(HeaderBackgroundProperty); }
      set { SetValue(HeaderBackgroundProperty, value); }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether the control uses animations or not.
    /// </summary>
    [Description("Gets or sets a value that indicates whether the control uses animations or not.")]
    [Category("UI")]
    public bool IsAnimated
    {
      get { return (bool)GetValue(IsAnimatedProperty); }
      set { SetValue(IsAnimatedProperty, value); }
    }

    public bool IsShowSeparator
    {
      get { return (bool)GetValue(IsShowSeparatorProperty); }
      set { SetValue(IsShowSeparatorProperty, value); }
    }
    /// <summary>
    /// Gets or sets the expander state
    /// </summary>
    [Description("Gets or sets the expander state")]
    [Category("UI")]
    public EExpanderState State
    {
      get
      {
        return (EExpanderState)GetValue(StateProperty);
      }
      set
      {
        SetValue(StateProperty, value);
      }
    }
    #endregion Public properties
    #region Constructor
    /// <summary>
    /// Initializes static members of the <see
    /// cref="UIExpander"/> class.
    /// </summary>
    static UIExpander()
    {
      // Makes the default style be looked up by the UIExpander type key instead of the base
      // Expander key.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(UIExpander), new FrameworkPropertyMetadata(typeof(UIExpander)));
      // Keeps false as the default and sends both the old and the new value to
      // OnIsExpandedChanged, which ignores calls where they are equal.
      IsExpandedProperty.OverrideMetadata(typeof(UIExpander), new FrameworkPropertyMetadata(false, (d,e) => ((UIExpander)d).OnIsExpandedChanged((bool)e.OldValue, (bool)e.NewValue)));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UIExpander"/> class.
    /// </summary>
    public UIExpander() : base()
    {
      // Dispose removes this subscription again before it calls OnUnloaded itself.
      Unloaded += OnUnloaded;

      UIAnimationBehaviours.SetIsAutoLockedOnStart(this, true);
    }

    /// <summary>
    /// When inherited in a derived class, this method is called when the element is unloaded
    /// </summary>
    protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
    {
    }

    #endregion Constructor
    #region IDisposable implementation
    public void Dispose()
    {
      // Invoke runs the delegate synchronously on the thread that owns the element, so the handler
      // is removed and OnUnloaded has run by the time Dispose returns.
      Dispatcher?.Invoke(new Action(() =>
      {
        Unloaded -= OnUnloaded;
        // Called with null event args, so overrides of OnUnloaded must not rely on e.
        OnUnloaded(this, null);
      }));
    }
    #endregion IDisposable implementation
    #region Public method
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // Throws through UIExceptions when the part is missing or is not a Border, so a template
      // without this part fails as soon as it is applied.
      _ContentFrame = GetTemplateChild(_CONTENT_FRAME_NAME) as Border
        ?? throw UIExceptions.ThrowUITemplateKeyException(_CONTENT_FRAME_NAME, typeof(Border));

      // Passing the negated value as the old value makes old and new differ, so the early return
      // is skipped and the frame takes the current state. Example: IsExpanded is false, the call
      // becomes (true, false) and the frame is collapsed.
      OnIsExpandedChanged(!IsExpanded, IsExpanded);

      // Runs after _ContentFrame is assigned, because AttachAnimation does nothing while the frame
      // is null.
      AttachAnimation();
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
      return new UIFrameworkElementAutomationPeer(this);
    }
    #endregion Public method
    #region Private methods

    private void OnIsAnimatedChanged(bool isAnimated)
    {
      // Inverted mapping: IsAnimated false locks the animations, and true unlocks them.
      UIAnimationBehaviours.SetIsLocked(this, !isAnimated);
    }

    private void AttachAnimation()
    {
      if (_ContentFrame == null)
      {
        return;
      }

      // A single easing instance is shared by the enter and the exit animation.
      var easinFunction = new QuarticEase { EasingMode = EasingMode.EaseInOut };

      // Enter and exit both last 400 milliseconds.
      _ContentFrame.SetValue(UIVisibilityAnimationBehaviours.EnterDurationProperty, new TimeSpan(0, 0, 0, 0, 400));
      _ContentFrame.SetValue(UIVisibilityAnimationBehaviours.ExitDurationProperty, new TimeSpan(0, 0, 0, 0, 400));
      _ContentFrame.SetValue(UIVisibilityAnimationBehaviours.EnterEasingFunctionProperty, easinFunction);
      _ContentFrame.SetValue(UIVisibilityAnimationBehaviours.ExitEasingFunctionProperty, easinFunction);
    }
    #endregion Private methods
    private static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Adjusts IsExpanded only when the new state requires it. Example: setting StaysExpanded on
      // a collapsed expander sets IsExpanded to true, while CanExpandAndCollapse leaves IsExpanded
      // unchanged.
      if (d is UIExpander expander)
      {
        EExpanderState newState = (EExpanderState)e.NewValue;

        if (newState == EExpanderState.StaysExpanded && !expander.IsExpanded)
        {
          expander.IsExpanded = true;
          return;
        }
        else if (newState == EExpanderState.StaysCollapsed && expander.IsExpanded)
        {
          expander.IsExpanded = false;
          return;
        }
      }
    }
    private void OnIsExpandedChanged(bool oldValue, bool newValue)
    {
      // Returns when nothing changed or when the template has not been applied yet;
      // OnApplyTemplate later applies the current value in the second case.
      if (oldValue == newValue || _ContentFrame == null)
      {
        return;
      }
      // Only the frame's visibility is switched; the animation settings attached to the frame by
      // AttachAnimation are not changed here.
      _ContentFrame.Visibility = newValue ? Visibility.Visible : Visibility.Collapsed;
    }
  }
}
