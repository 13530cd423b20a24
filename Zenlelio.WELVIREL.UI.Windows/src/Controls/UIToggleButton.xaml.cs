using System.ComponentModel;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  /// <summary>
  /// Button model class that provides theming for Toggle buttons in scope of the ribbon, toolbars or stand alone
  /// </summary>
  [TemplatePart(Name = IconControlName, Type = typeof(UIIconControl))]
  public class UIToggleButton : ToggleButton, System.IDisposable, IUIRibbonBarToggleButtonItem, IUIToolBarToggleButtonItem
  {
    #region SETUP

    /// <summary>
    /// Template part name that control templates must use for the icon host.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    // ReSharper disable once MemberCanBePrivate.Global
    // ReSharper disable once FieldCanBeMadeReadOnly.Local
    public const string IconControlName = "PART_IconControl";

    /// <summary>
    /// Set only in OnApplyTemplate and null until then. Icon and appearance changes are ignored
    /// while it is null.
    /// </summary>
    private UIIconControl _IconControl;
    private bool _TemplateApplied;
    /// <summary>
    /// Holds a Command value received before the template was applied. It is cleared once the value
    /// is replayed.
    /// </summary>
    private object _DeferredCommand;

    #region  Dependency Properties

    /// <summary>
    /// The backing dependency property behind the CornerRadius property.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
      nameof(CornerRadius),
      typeof(CornerRadius),
      typeof(UIToggleButton),
      new PropertyMetadata(new CornerRadius(1.0))
    );

    /// <summary>
    /// Registered as an inheriting attached property, so an Icon set on a container flows to child
    /// buttons. The change callback only acts on UIToggleButton instances.
    /// </summary>
    public static readonly DependencyProperty IconProperty = DependencyProperty.RegisterAttached(
      nameof(Icon),
      typeof(UIIconBase),
      typeof(UIToggleButton),
      new FrameworkPropertyMetadata(
        null,
        FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.Inherits,
        (o, args) =>
        {
          (o as UIToggleButton)?.OnIconChanged(args.NewValue as UIIconBase);
        }
      )
    );

    /// <summary>
    /// The backing dependency property for the <see cref="IconAppearance"/> property. Only set this property in
    /// case you need to override the appearance set explicitly.
    /// </summary>
    public static readonly DependencyProperty IconAppearanceProperty = DependencyProperty.RegisterAttached(
      nameof(UIToggleButton.IconAppearance),
      typeof(UIIconAppearanceBase),
      typeof(UIToggleButton),
      new FrameworkPropertyMetadata(
        null,
        FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits,
        (o, args) => (o as UIToggleButton)?.OnIconAppearanceChanged(args.NewValue as UIIconAppearanceBase)
      )
    );

    /// <summary>
    /// The backing property for the <see cref="Mode"/> property.
    /// </summary>
    public static readonly DependencyProperty ModeProperty = DependencyProperty.RegisterAttached(
      nameof(Mode),
      typeof(EButtonMode),
      typeof(UIToggleButton),
      new FrameworkPropertyMetadata(
        EButtonMode.DefaultSmall,
        FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.Inherits)
    );

    #endregion

    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the corner radius of the button's border.
    /// </summary>
    // ReSharper disable once UnusedMember.Global
    public CornerRadius CornerRadius
    {
      get { return (CornerRadius)GetValue(CornerRadiusProperty); }
      set { SetValue(CornerRadiusProperty, value); }
    }

    // ReSharper disable once UnusedMember.Global
    public UIIconBase Icon
    {
      get { return (UIIconBase)GetValue(IconProperty); }
      set { SetValue(IconProperty, value); }
    }

    /// <summary>
    /// Only use this property in case you want to override the appearance you get set explicitly.
    /// </summary>
    /// <remarks>Really this is only a flag to prevent the control from getting the appearance from within the VS
    /// Designer. In case you are not using a designer it doesn't matter for you as not being set would result in 
    /// you getting the default (which is Bag - Bag is a mode that cannot be selected in a designer by configuration).</remarks>
    [Category("UI")]
    [Description("Gets or sets a preset for the icon appearance")]
    public UIIconAppearanceBase IconAppearance
    {
      get { return (UIIconAppearanceBase)GetValue(IconAppearanceProperty); }
      set { SetValue(IconAppearanceProperty, value); }
    }

    /// <summary>
    /// Gets the icons appearance being set via XAML.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    /// <exception cref="System.NullReferenceException"></exception>
    public static UIIconAppearanceBase GetIconAppearance(DependencyObject obj)
    {
      // Throws NullReferenceException rather than ArgumentNullException. The other static
      // accessors do the same.
      if (obj == null) { throw new System.NullReferenceException("The passed parameter obj was a null reference."); }
      return obj.GetValue(IconAppearanceProperty) as UIIconAppearanceBase;
    }

    /// <summary>
    /// Sets the icons appearance using XAML. In general you should not need to do that.
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    /// <exception cref="System.NullReferenceException"></exception>
    public static void SetIconAppearance(DependencyObject obj, UIIconAppearanceBase value)
    {
      if (obj == null) { throw new System.NullReferenceException("The passed parameter obj was a null reference."); }
      obj.SetValue(IconAppearanceProperty, value);
    }

    /// <summary>
    /// Gets or sets the button mode that shall be used in that control. When styling a control by XAML this property
    /// is very useful as it allows the same styles to apply in different sizes.
    /// </summary>
    [Description("Gets or sets the visual appearance for special use cases.")]
    [Category("UI")]
    public EButtonMode Mode
    {
      get { return (EButtonMode)GetValue(ModeProperty); }
      set { SetValue(ModeProperty, value); }
    }
    #endregion

    #region Attached Properties

    /// <summary>
    /// Holds a Command value back while the template is not yet applied: the value is stored in
    /// _DeferredCommand and the default is returned instead, so the button never wires up a command
    /// before its template parts exist. Once _TemplateApplied is true, values pass through
    /// unchanged.
    /// </summary>
    private static object CoerceCommandPropertyCallback(DependencyObject d, object basevalue)
    {
      var button = d as UIToggleButton;
      if (button != null && !button._TemplateApplied)
      {
        button._DeferredCommand = basevalue;
        return ButtonBase.CommandProperty.DefaultMetadata.DefaultValue;
      }
      return basevalue;
    }

    static UIToggleButton()
    {
      // Only the coerce callback is added here. The default value stays null, and a
      // property-changed callback is not registered for this type.
      ButtonBase.CommandProperty.OverrideMetadata(typeof(UIToggleButton),
        new FrameworkPropertyMetadata(null, null, CoerceCommandPropertyCallback));
    }
    #endregion

    /// <summary>
    /// Performs cleanup, after control got removed from visual tree
    /// </summary>
    public virtual void Dispose()
    {
    }

    /// <summary>
    /// Helper method for setting the <see cref="IconProperty"/> attached property.
    /// </summary>
    /// <param name="element">The element the property shall be set on.</param>
    /// <param name="value">The value that shall be set.</param>
    // ReSharper disable once UnusedMember.Global
    public static void SetIcon(UIElement element, UIIconBase value)
    {
      if (element == null) { throw new System.NullReferenceException("The passed parameter element was a null reference."); }
      element.SetValue(IconProperty, value);
    }

    /// <summary>
    /// Helper method for getting the attached Icon.
    /// </summary>
    // ReSharper disable once UnusedMember.Global
    public static UIIconBase GetIcon(UIElement element)
    {
      if (element == null) { throw new System.NullReferenceException("The passed parameter element was a null reference."); }
      return (UIIconBase)element.GetValue(IconProperty);
    }

    /// <summary>
    /// Helper method for setting the <see cref="ModeProperty"/> attached property.
    /// </summary>
    /// <param name="element">The element the property shall be set for.</param>
    /// <param name="value">The value that shall be set.</param>
    /// <exception cref="System.NullReferenceException"></exception>
    public static void SetMode(UIElement element, EButtonMode value)
    {
      if (element == null) { throw new System.NullReferenceException("The passed parameter element was a null reference."); }
      element.SetValue(ModeProperty, value);
    }

    /// <summary>
    /// Helper method for getting the value of the <see cref="ModeProperty"/> attached property.
    /// </summary>
    /// <param name="element">The element the property shall be fetched for.</param>
    /// <exception cref="System.NullReferenceException"></exception>
    // ReSharper disable once UnusedMember.Global
    public static EButtonMode GetMode(UIElement element)
    {
      if (element == null) { throw new System.NullReferenceException("The passed parameter element was a null reference."); }
      return (EButtonMode)element.GetValue(ModeProperty);
    }

    /// <summary>
    /// Overrides the default template binding to work around a fault of WPF
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      ApplyTemplate();

      // The template may lack this part or give it another type. In that case _IconControl stays
      // null, and the icon handlers do nothing.
      _IconControl = GetTemplateChild(IconControlName) as UIIconControl;

      // Changes to Icon or IconAppearance made before the template existed were dropped by the
      // handlers, because _IconControl was null. They are pushed to the icon part here.
      if (Icon != null) { OnIconChanged(Icon); }
      if (IconAppearance != null) { OnIconAppearanceChanged(IconAppearance); }

      // The flag has to be set before the deferred command is pushed back. Otherwise the coerce
      // callback would defer it again and the command would never take effect.
      _TemplateApplied = true;
      // A command that was null, or was set after the template was applied, never reaches
      // _DeferredCommand, so nothing is replayed.
      if (_DeferredCommand != null)
      {
        // Setting the stored value again runs coercion a second time, and now it passes through.
        // Clearing the field afterwards stops a later template pass from replaying a stale
        // command.
        this.UpdateBoundValue(CommandProperty, _DeferredCommand);
        _DeferredCommand = null;
      }

    }

    private void OnIconChanged(UIIconBase newValue)
    {

      if (_IconControl != null)
      {
        // A null Icon falls back to the icon attached to this button through UIIconControl's own
        // attached property, so clearing Icon does not blank an icon set that way.
        UIIconControl.SetIcon(_IconControl, newValue ?? UIIconControl.GetIcon(this));
      }
    }


    private void OnIconAppearanceChanged(UIIconAppearanceBase newValue)
    {
      if (_IconControl != null)
      {
        // Uses the same fallback as OnIconChanged. A null appearance uses the UIIconControl
        // appearance attached to this button.
        UIIconControl.SetIconAppearance(_IconControl, newValue ?? UIIconControl.GetIconAppearance(this));
      }
    }

    #region IUIHideableItem

    bool IUIHideableItem.IsHidden
    {
      get
      {
        // Both Hidden and Collapsed count as hidden.
        return Visibility != Visibility.Visible;
      }
      set
      {
        // Hiding always collapses the button, so it gives up its layout space. Showing always sets
        // it to Visible.
        Visibility = (value == true) ? Visibility.Collapsed : Visibility.Visible;
      }
    }

    #endregion

    #region Public Enumerations
    // ReSharper disable InconsistentNaming
    // ReSharper disable MemberCanBePrivate.Global
    // ReSharper disable UnusedMember.Global
    public enum LayerActive
    {
      BgFill,
      BgStroke,
      Txt,
      Icn,
    }

    public enum LayerActivePrimary
    {
      BgFill,
      BgStroke,
      Txt,
      Icn,
    }

    public enum LayerDefault
    {
      BgFill,
      BgStroke,
      Txt,
      Icn,
    }

    public enum SpacingDefault
    {
      Height,
    }

    public enum SpacingPrimary
    {
      Height,
    }
    // ReSharper restore MemberCanBePrivate.Global
    // ReSharper restore UnusedMember.Global
    // ReSharper restore InconsistentNaming
    #endregion

    #region Internal Interface Implementation

    System.Enum IUIIconItem.Icon => Icon?.Reference as System.Enum;

    bool IUIToggleButtonItem.IsChecked
    {
      get
      {
        // A null (indeterminate) IsChecked is reported as false.
        return IsChecked.GetValueOrDefault();
      }
      set
      {
        IsChecked = value;
      }
    }

    object IUIContentItem.Content => Content;

    object IUIItem.ToolTip => ToolTip;

    #endregion
  }
}
