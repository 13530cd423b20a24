/*
 * A templated step navigator that moves SelectedItem forward and back through ItemsSource.
 * OnApplyTemplate finds the increase and decrease buttons and the steps list box by part name. It
 * gives the two buttons relay commands and binds the Right and Left keys on the control to those
 * same command instances. The can-execute checks block a move when the list is empty, the selected
 * item isn't in it, an end is reached without IsPeriodic, or the target step is disabled. Dispose
 * runs on the dispatcher, detaches the Unloaded handler and calls the OnUnloaded hook one last
 * time.
 */
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI.Windows.Controls;

/// <summary>
/// A type of control that implements the Windows Design guidance for steps.
/// </summary>
[TemplatePart(Name = UIStepNavigation._IncreaseButtonName, Type = typeof(Button))]
[TemplatePart(Name = UIStepNavigation._DecreaseButtonName, Type = typeof(Button))]
[TemplatePart(Name = UIStepNavigation._StepsListBoxName, Type = typeof(ListBox))]
[TemplatePart(Name = UIStepNavigation._SelectedStepContentControlName, Type = typeof(ContentControl))]
public class UIStepNavigation : Control
{
    #region Constants

    /// <summary>
    /// The template must contain parts with these names, or OnApplyTemplate throws.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public const string _IncreaseButtonName = "PART_IncreaseButton";

    [EditorBrowsable(EditorBrowsableState.Never)]
    public const string _DecreaseButtonName = "PART_DecreaseButton";

    [EditorBrowsable(EditorBrowsableState.Never)]
    public const string _StepsListBoxName = "PART_StepsListBox";

    [EditorBrowsable(EditorBrowsableState.Never)]
    public const string _SelectedStepContentControlName = "PART_SelectedStepContentControl";

    #endregion Constants

    #region Members

    #region Fields

    /// <summary>
    /// These hold the parts from the latest template application. They are released and looked up
    /// again each time the template is applied, so key bindings tied to an old template don't pile
    /// up.
    /// </summary>
    private Button? _IncreaseButton;
    private Button? _DecreaseButton;
    private ListBox? _StepsListBox;

    #endregion Fields

    #region Dependecy properties

    /// <summary>
    /// When true, moving past the last step goes to the first and moving before the first goes to
    /// the last. It is read only by the can-execute checks.
    /// </summary>
    public static readonly DependencyProperty IsPeriodicProperty = DependencyProperty.Register(nameof(IsPeriodic), typeof(bool), typeof(UIStepNavigation), new FrameworkPropertyMetadata(default(bool), FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty IsSequentialProperty = DependencyProperty.Register(nameof(IsSequential), typeof(bool), typeof(UIStepNavigation), new FrameworkPropertyMetadata(default(bool), FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable<IUIStepNavigationItem>), typeof(UIStepNavigation), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

    /// <summary>
    /// Binds two-way by default, so steps chosen through the buttons or arrow keys flow back to a
    /// bound source.
    /// </summary>
    public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(IUIStepNavigationItem), typeof(UIStepNavigation), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public static readonly DependencyProperty ShowsContentProperty = DependencyProperty.Register(nameof(ShowsContent), typeof(bool), typeof(UIStepNavigation), new FrameworkPropertyMetadata(default(bool), FrameworkPropertyMetadataOptions.AffectsMeasure));

    #endregion Dependecy properties

    #endregion Members

    #region Properties

    public bool IsPeriodic { get => (bool)GetValue(IsPeriodicProperty); set => SetValue(IsPeriodicProperty, value); }

    [Category("UI")]
    [Description("Gets or sets a value indicating whether all steps are part of a fixed sequence without having the ability to directly select a single step.")]
    public bool IsSequential { get => (bool)GetValue(IsSequentialProperty); set => SetValue(IsSequentialProperty, value); }

    [Category("UI")]
    [Description("UIStepNavigation items.")]
    public IEnumerable<IUIStepNavigationItem> ItemsSource { get => (IEnumerable<IUIStepNavigationItem>)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

    [Category("UI")]
    [Description("Selected item.")]
    public IUIStepNavigationItem? SelectedItem { get => (IUIStepNavigationItem?)GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

    [Category("UI")]
    [Description("Gets or sets a value indicating whether the content of the selected item is shown or not.")]
    public bool ShowsContent { get => (bool)GetValue(ShowsContentProperty); set => SetValue(ShowsContentProperty, value); }

    #endregion Properties

    #region Static constructor

    /// <summary>
    /// Initializes static members of the <see cref="UIStepNavigation"/> class.
    /// </summary>
    static UIStepNavigation()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(UIStepNavigation), new FrameworkPropertyMetadata(typeof(UIStepNavigation)));
    }

    #endregion Static constructor

    #region Methods

    /// <summary>
    /// The handler added here is removed again in Dispose.
    /// </summary>
    public UIStepNavigation()
        => Unloaded += OnUnloaded;

    /// <summary>
    /// The base does nothing. It runs on Unloaded and also from Dispose with null event args, so
    /// overrides must not rely on e.
    /// </summary>
    protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Invoke runs synchronously on the UI thread. The handler is removed first so a later Unloaded
    /// event does not run the hook a second time.
    /// </summary>
    public void Dispose() => Dispatcher?.Invoke(() =>
    {
        Unloaded -= OnUnloaded;
        OnUnloaded(this, null!);
    });

    public override void OnApplyTemplate()
    {
        // Removes the KeyBindings that point at the old buttons' command instances. ToList takes a
        // snapshot because removing from InputBindings while enumerating it would throw.
        if (null != _IncreaseButton && null != _DecreaseButton)
        {
            foreach (var binding in InputBindings.OfType<KeyBinding>().ToList())
            {
                if (binding.Command == _IncreaseButton.Command || binding.Command == _DecreaseButton.Command)
                {
                    InputBindings.Remove(binding);
                }
            }
            _IncreaseButton = null;
            _DecreaseButton = null;
        }

        if (null != _StepsListBox)
        {
            // Drops every input binding on the old list box before the reference is released.
            _StepsListBox.InputBindings.Clear();
            _StepsListBox = null;
        }

        base.OnApplyTemplate();
        ApplyTemplate();

        _IncreaseButton = GetTemplateChild(_IncreaseButtonName) as Button;
        if (null == _IncreaseButton)
        {
            // A missing part is reported as a NullReferenceException whose message names the part.
            throw new NullReferenceException($"Unsuitable template. {_IncreaseButtonName} control is missing.");
        }
        // A new command is created on each template application. The cleanup above finds the
        // matching KeyBinding by this exact instance.
        _IncreaseButton.Command = new RelayCommand(OnIncreaseExecute, CanIncreaseExecute);
        // The Right key goes through the same command, so it is subject to the same
        // CanIncreaseExecute check as the button.
        InputBindings.Add(new KeyBinding { Key = Key.Right, Command = _IncreaseButton.Command });

        _DecreaseButton = GetTemplateChild(_DecreaseButtonName) as Button;
        if (null == _DecreaseButton)
        {
            throw new NullReferenceException($"Unsuitable template. {_DecreaseButtonName} control is missing.");
        }
        _DecreaseButton.Command = new RelayCommand(OnDecreaseExecute, CanDecreaseExecute);
        InputBindings.Add(new KeyBinding { Key = Key.Left, Command = _DecreaseButton.Command });

        _StepsListBox = GetTemplateChild(_StepsListBoxName) as ListBox;
        if (null == _StepsListBox)
        {
            throw new NullReferenceException($"Unsuitable template. {_StepsListBoxName} control is missing.");
        }
    }

    /// <summary>
    /// Relies on CanIncreaseExecute having passed, so ItemsSource is non-null here. Example with
    /// three items: selected index 2 gives j = 0, index 0 gives j = 1, and an item not in the list
    /// (i = -1) gives j = 0.
    /// </summary>
    private void OnIncreaseExecute()
    {
        // Copies to a list so any IEnumerable supports index lookups. The source is enumerated
        // again on every call.
        var list = ItemsSource.ToList();
        var i = list.IndexOf(SelectedItem!);
        var j = i < list.Count - 1 ? i + 1 : 0;
        SelectedItem = list[j];
    }

    /// <summary>
    /// Example with A, B and C where C is selected (i = 2): if IsPeriodic is false, j = -1 and the
    /// result is false; if it is true, j = 0 and the result is A.IsEnabled.
    /// </summary>
    private bool CanIncreaseExecute()
    {
        var list = ItemsSource?.ToList();
        if ((list?.Count ?? 0) <= 0)
        {
            return false;
        }

        var i = list!.IndexOf(SelectedItem!);
        // This also covers a null SelectedItem, which IndexOf does not find.
        if (i < 0)
        {
            return false;
        }

        var j = i < list.Count - 1 ? i + 1 : IsPeriodic.Equals(true) ? 0 : -1;
        if (j < 0)
        {
            return false;
        }

        // A disabled next step blocks the move; it is not skipped over.
        return list[j].IsEnabled;
    }

    /// <summary>
    /// This mirrors OnIncreaseExecute. With four items, index 0 gives k = 3, and a selection not in
    /// the list (i = -1) also gives k = 3.
    /// </summary>
    private void OnDecreaseExecute()
    {
        var list = ItemsSource.ToList();
        var i = list.IndexOf(SelectedItem!);
        var j = list.Count - 1;
        var k = i > 0 ? i - 1 : j;
        SelectedItem = list[k];
    }

    /// <summary>
    /// Example with four items and index 0 selected: if IsPeriodic is true, k = 3 and the result is
    /// the last item's IsEnabled; if it is false, k = -1 and the result is false.
    /// </summary>
    private bool CanDecreaseExecute()
    {
        var list = ItemsSource?.ToList();
        if ((list?.Count ?? 0) <= 0)
        {
            return false;
        }

        var i = list!.IndexOf(SelectedItem!);
        if (i < 0)
        {
            return false;
        }
        var j = list.Count - 1;
        var k = i > 0 ? i - 1 : IsPeriodic.Equals(true) ? j : -1;
        if (k < 0)
        {
            return false;
        }

        return list[k].IsEnabled;
    }

    #endregion Methods

    #region Enumarations

    public enum LayerActive
    {
        BgFill, Txt
    }

    public enum LayerDefault
    {
        BgFill, Txt, Icn
    }

    #endregion Enumarations
}
