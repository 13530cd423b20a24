using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls;

/// <summary>
/// Represents a check box control.
/// </summary>
public class UICheckBox : CheckBox, IDisposable
{
    #region Properties

    /// <summary>
    /// Identifies the <see cref="IsReadOnly"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsReadOnlyProperty =
        DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(UICheckBox),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Defines whether the control is read-only.
    /// </summary>
    [Category("UI")]
    [Description("Defines whether the control is read-only.")]
    public bool IsReadOnly
    {
        get => (bool) GetValue(IsReadOnlyProperty);
        set => SetValue(IsReadOnlyProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="Mode"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ModeProperty =
        DependencyProperty.Register("Mode", typeof(ECheckBoxMode), typeof(UICheckBox),
            new PropertyMetadata(ECheckBoxMode.Default));

    /// <summary>
    /// Gets or sets the CheckBox mode
    /// </summary>
    [Category("UI")]
    [Description("Gets or sets the CheckBox mode")]
    public ECheckBoxMode Mode
    {
        get => (ECheckBoxMode) GetValue(ModeProperty);
        set => SetValue(ModeProperty, value);
    }

    #endregion
    #region Enums
    /// <exclude />
    public enum LayerDefault
    {
        BgFill,
        BgStroke,
        Txt,
        Icn
    }

    /// <exclude />
    public enum LayerActivePrimary
    {
        BgFill,
        BgStroke
    }
    /// <exclude />
    public enum LayerActive
    {
        BgFill,
        BgStroke,
        Txt,
        Icn,
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="UICheckBox" /> class. 
    /// </summary>
    public UICheckBox()
    {
        // Subscribed here so Dispose can unhook it and call OnUnloaded directly.
        Unloaded += OnUnloaded;
    }

    /// <summary>
    /// Initializes the <see cref="UICheckBox" />-class - sets default look up for control.
    /// </summary>
    static UICheckBox()
    {
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UICheckBox),
            new FrameworkPropertyMetadata(typeof(UICheckBox)));
    }

    #endregion

    #region Methods

    /// <summary>Invoked when the <see cref="E:System.Windows.FrameworkElement.Unloaded" /> event is raised.</summary>
    /// <param name="sender">The object that raised the <see cref="E:System.Windows.FrameworkElement.Unloaded" /> event.</param>
    /// <param name="e">The event data.</param>
    protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Disposed all objects reference by this instance
    /// </summary>
    public void Dispose()
    {
        // Runs on the control's dispatcher so Dispose may be called from another thread; Invoke
        // blocks until done.
        Dispatcher?.Invoke(delegate
        {
            Unloaded -= OnUnloaded;
            // Runs unload cleanup even when the control is never unloaded; e is null here, so
            // overrides must not rely on it.
            OnUnloaded(this, null);
        });
    }

    #endregion
}
