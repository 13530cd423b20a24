/*
 * A ToggleButton styled as a two-state switch that also exposes its state through the item
 * interfaces. The static constructor installs a margin initializer for thickness animations and
 * overrides inherited property metadata. IsChecked coerces null to false. IsThreeState, ClickMode
 * and the content-related properties become not data-bindable, and each is coerced to the value of
 * the switch's own property of that name. The constructor turns on auto-locking at start through
 * UIAnimationBehaviours.
 */
using System.Windows.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Controls;

[ContentProperty(nameof(Content))]
[DefaultProperty(nameof(Content))]
public sealed partial class UISwitch : ToggleButton, IDisposable, IUIToggleButtonItem
{
    #region Fields

    private static readonly RoutedEvent IndeterminateEvent;

    #endregion Fields

    #region Events

    private event RoutedEventHandler Indeterminate;

    #endregion Events

    #region Constructors

    static UISwitch()
    {
        // Snaps Margin straight to the animation's To value for the Forward state and to its From
        // value otherwise.
        UISwitchThicknessAnimationInitializer = delegate (FrameworkElement element, PropertyPath path, EUIAnimationBehavioursExecutionState state)
        {
            var to = UIThicknessAnimationBehaviours.GetTo(element);
            var from = UIThicknessAnimationBehaviours.GetFrom(element);
            element.Margin = EUIAnimationBehavioursExecutionState.Forward.Equals(state) ? to : from;
        };

        DefaultStyleKeyProperty.OverrideMetadata(typeof(UISwitch), new FrameworkPropertyMetadata(typeof(UISwitch)));
        // Any null or non-bool value becomes false, so the switch never reaches the indeterminate
        // state.
        IsCheckedProperty.OverrideMetadata(typeof(UISwitch), new FrameworkPropertyMetadata(false, null, (o, value) => value as Nullable<bool> ?? false));
        // The private IsThreeState has no setter and stays false, so any value assigned is coerced
        // back to false.
        IsThreeStateProperty.OverrideMetadata(typeof(UISwitch), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.NotDataBindable, null, (o, value) => ((UISwitch)o).IsThreeState));
        // The private ClickMode is fixed to Press, so the base property is always coerced to
        // Press.
        ClickModeProperty.OverrideMetadata(typeof(UISwitch), new FrameworkPropertyMetadata(ClickMode.Press, FrameworkPropertyMetadataOptions.NotDataBindable, null, (o, value) => ((UISwitch)o).ClickMode));
        ContentProperty.OverrideMetadata(typeof(UISwitch), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.NotDataBindable, null, (o, value) => ((UISwitch)o).Content));
        ContentTemplateProperty.OverrideMetadata(typeof(UISwitch), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.NotDataBindable, null, (o, value) => ((UISwitch)o).ContentTemplate));
        ContentTemplateSelectorProperty.OverrideMetadata(typeof(UISwitch), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.NotDataBindable, null, (o, value) => ((UISwitch)o).ContentTemplateSelector));
        ContentStringFormatProperty.OverrideMetadata(typeof(UISwitch), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.NotDataBindable, null, (o, value) => ((UISwitch)o).ContentStringFormat));
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// These private properties hide the inherited ones and serve as the coercion sources in the
    /// static constructor.
    /// </summary>
    private ClickMode ClickMode { get; } = ClickMode.Press;

    public UISwitch()
        => UIAnimationBehaviours.SetIsAutoLockedOnStart(this, true);

    public  void Dispose()
    {

    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool IsHidden => ((IUIHideableItem)this).IsHidden;

    #endregion Methods

    #region Enumarations

    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum LayerActive
    {
        BgFill, BgStroke
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum LayerDefault
    {
        BgFill, BgStroke, Fg
    }
    #endregion Enumarations
}

#region Partial UISwitch

public sealed partial class UISwitch
{
    #region Properties

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static UIAnimationBehavioursTargetInitializerType UISwitchThicknessAnimationInitializer { get; }

    /// <summary>
    /// Hidden and Collapsed both count as hidden. The setter acts only when the value differs from
    /// the current state: true while Visible collapses the switch, and false while not Visible
    /// shows it. Example: setting true while the switch is Hidden leaves it Hidden.
    /// </summary>
    bool IUIHideableItem.IsHidden { get => !Visibility.Equals(Visibility.Visible); set { if (value == Visibility.Equals(Visibility.Visible)) { Visibility = value ? Visibility.Collapsed : Visibility.Visible; } } }

    /// <summary>
    /// Reading maps a null IsChecked to false.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool IUIToggleButtonItem.IsChecked { get => IsChecked.GetValueOrDefault(); set => IsChecked = value; }

    private bool IsThreeState { get; }

    private DataTemplate ContentTemplate { get; }

    private object Content { get; }

    private string ContentStringFormat { get; }

    /// <summary>
    /// This returns base.Content, not the private Content that hides it.
    /// </summary>
    object IUIContentItem.Content => base.Content;

    object IUIItem.ToolTip => ToolTip;

    #endregion Properties
}

#endregion Partial UISwitch
