/*
 * Passes the button's Icon and IconAppearance on to the icon control found in its template, and
 * holds back Command until a template has been applied. Before OnApplyTemplate runs, command
 * coercion stores each assigned command in _DeferredCommand and keeps the effective value at the
 * default. OnApplyTemplate then finds the icon part, pushes any icon settings that are not default
 * values, sets the flag and reapplies the stored command. After that, each CommandParameter change
 * queues a CanExecute re-query on the dispatcher.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls;

/// <summary>
/// Control that defines a lookless button.
/// </summary>
[TemplatePart(Name = IconControlName, Type = typeof(UIIconControl))]
public abstract class UIButtonBase : Button, IDisposable
{
    #region Members

    /// <summary>
    /// OnApplyTemplate looks up this part name; if it is missing or is not a UIIconControl,
    /// _IconControl stays null and icon changes are ignored.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public const string IconControlName = "PART_IconControl";

    private UIIconControl _IconControl;
    /// <summary>
    /// Set once at the end of OnApplyTemplate and never reset here; it decides whether command
    /// coercion defers or passes values through.
    /// </summary>
    private bool _TemplateApplied;
    /// <summary>
    /// Holds the last command assigned before the template existed; a null assignment in that phase
    /// also overwrites it with null.
    /// </summary>
    private object _DeferredCommand;

    #endregion

    #region Properties

    /// <summary>
    /// Identifies the <see cref="CornerRadius"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty =
        DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(UIButtonBase),
            new PropertyMetadata(default(CornerRadius)));

    /// <summary>
    /// Gets or sets the corner radius for rounded corners
    /// </summary>
    public CornerRadius CornerRadius
    {
        get => (CornerRadius) GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="Icon"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IconProperty =
        DependencyProperty.Register("Icon", typeof(UIIconBase), typeof(UIButtonBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, (o, args) =>
            {
                (o as UIButtonBase)?.OnIconChanged(args.NewValue as UIIconBase);
            }));

    /// <summary>
    /// Gets or sets the image to display.
    /// </summary>
    public UIIconBase Icon
    {
        get => (UIIconBase) GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="IconAppearance"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IconAppearanceProperty =
        DependencyProperty.Register(
            "IconAppearance", typeof(UIIconAppearanceBase), typeof(UIButtonBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender,
                (o, args) =>
                {
                    (o as UIButtonBase)?.OnIconAppearanceChanged(args.NewValue as UIIconAppearanceBase);
                }));

    /// <summary>
    /// Gets or sets a preset for the icon appearance 
    /// </summary>
    [Category("UI")]
    [Description("Gets or sets a preset for the icon appearance")]
    public UIIconAppearanceBase IconAppearance
    {
        get => (UIIconAppearanceBase) GetValue(IconAppearanceProperty);
        set => SetValue(IconAppearanceProperty, value);
    }

    #endregion

    #region Constructor

    static UIButtonBase()
    {
        // The coercion callback is registered with no change callback, so the deferral logic runs
        // on every Command assignment.
        CommandProperty.OverrideMetadata(typeof(UIButtonBase),
            new FrameworkPropertyMetadata(null, null, CoerceCommandPropertyCallback));
        CommandParameterProperty.OverrideMetadata(
            typeof(UIButtonBase), new FrameworkPropertyMetadata(null, OnCommandParameterPropertyChanged));
    }
    #endregion

    #region Methods

    /// <summary>
    /// Before the template is applied, Command resolves to the property's default of null, so the
    /// button does not yet act on the command; the real value is parked until OnApplyTemplate.
    /// </summary>
    private static object CoerceCommandPropertyCallback(DependencyObject d, object baseValue)
    {
        if (d is UIButtonBase button && !button._TemplateApplied)
        {
            button._DeferredCommand = baseValue;
            return CommandProperty.DefaultMetadata.DefaultValue;
        }

        return baseValue;
    }

    private static void OnCommandParameterPropertyChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is UIButtonBase { _TemplateApplied: true } buttonBase)
        {
            // Queued rather than run inline, so the re-query happens after the current property
            // change has completed.
            buttonBase.Dispatcher.InvokeAsync(() =>
            {
                if (buttonBase.Command is BaseDelegateCommand delegateCommand)
                    delegateCommand.RaiseCanExecuteChanged();
                else if (buttonBase.Command is BaseRelayCommand relayCommand)
                    relayCommand.RaiseCanExecuteChanged();
                else
                {
                    // For other command types no raise method is reachable, so Command is set to
                    // null and back; changing the command makes the button re-evaluate CanExecute
                    // with the new parameter.
                    ICommand command = buttonBase.Command;
                    buttonBase.UpdateBoundValue(CommandProperty, null);
                    buttonBase.UpdateBoundValue(CommandProperty, command);
                }
            }, DispatcherPriority.DataBind);
        }
    }

    /// <summary>
    /// Disposed all objects reference by this instance
    /// </summary>
    public virtual void Dispose()
    {
    }
    /// <summary>
    /// Builds the visual tree for the <see cref="T:System.Windows.Controls.Button"/> when a new template is applied.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        ApplyTemplate();
        _IconControl = GetTemplateChild(IconControlName) as UIIconControl;
          

        // Only values from a source other than the default are pushed, so an unset Icon does not
        // overwrite the icon control's own value.
        if (DependencyPropertyHelper.GetValueSource(this, IconProperty).BaseValueSource != BaseValueSource.Default)
            OnIconChanged(Icon);

        if (DependencyPropertyHelper.GetValueSource(this, IconAppearanceProperty).BaseValueSource !=
            BaseValueSource.Default)
            OnIconAppearanceChanged(IconAppearance);
        // The flag must be set before reapplying the command; otherwise coercion would defer it
        // again and store it instead of applying it.
        _TemplateApplied = true;
        if (_DeferredCommand != null)
        {
            this.UpdateBoundValue(CommandProperty, _DeferredCommand);
            _DeferredCommand = null;
        }
    }

    private void OnIconChanged(UIIconBase newValue)
    {
        if (_IconControl != null)
        {
            // When the icon is cleared and the icon control's value is inherited, the attached
            // icon value on this button is used instead of null; for example, an inherited
            // attached icon is then kept rather than blanked.
            if (newValue == null)
                if (DependencyPropertyHelper.GetValueSource(_IconControl, UIIconControl.IconProperty)
                    .BaseValueSource == BaseValueSource.Inherited)
                    newValue = UIIconControl.GetIcon(this);
            UIIconControl.SetIcon(_IconControl, newValue);
        }
    }

    private void OnIconAppearanceChanged(UIIconAppearanceBase newValue)
    {
        if (_IconControl != null)
        {
            // Same fallback as for Icon: a cleared appearance is replaced by the attached value on
            // this button when the icon control's value is inherited.
            if (newValue == null)
                if (DependencyPropertyHelper.GetValueSource(_IconControl, UIIconControl.IconAppearanceProperty)
                    .BaseValueSource == BaseValueSource.Inherited)
                    newValue = UIIconControl.GetIconAppearance(this);
            UIIconControl.SetIconAppearance(_IconControl, newValue);
        }
    }

    #endregion
}
