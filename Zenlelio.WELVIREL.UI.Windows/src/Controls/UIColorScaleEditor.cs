/*
 * A WPF control that edits a colour scale: it keeps an internal copy of the scale items and a list
 * of wrapped gradient templates, each paired with the caller's ItemsSource and TemplateItemsSource
 * through two synchronization helpers that run their work on the dispatcher thread.
 * OnApplyTemplate finds four required parts (scale, gradient chooser, steps spin box, colours
 * editor) and binds them to those internal collections and to this control's properties. Whenever
 * the items change, the control selects the listed template whose brush matches them, or else
 * shows an unsaved custom template under a header item. Picking a template rebuilds the items from
 * its gradient over the Minimum–Maximum span. The flags _IsLockUpdate,
 * _IsLockSelectedTemplateChange and _IsLockStepsCount keep these two paths from re-entering each
 * other and let SelectedTemplate and StepsCount change from inside.
 */
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;
using Zenlelio.WELVIREL.UI.Windows.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;


namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  /// <summary>
  /// Control for editing <see cref = "IUIColorScaleExItem" />.
  /// </summary>
  [TemplatePart(Name = UIColorScaleExName, Type = typeof(UIColorScaleEx))]
  [TemplatePart(Name = UIGradientChooserName, Type = typeof(UIGradientChooser))]
  [TemplatePart(Name = UISpinBoxStepsCountName, Type = typeof(UISpinBox))]
  [TemplatePart(Name = UIColorScaleColorsEditorName, Type = typeof(UIColorScaleColorsEditor))]
  public class UIColorScaleEditor : Control, IDisposable
  {
    #region fields

    /// <summary>
    /// Define name of <see cref="UIColorScaleEx"/> template item.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public const string UIColorScaleExName = "PART_" + nameof(UIColorScaleEx);

    /// <summary>
    /// Define name of <see cref="UIGradientChooser"/> template item.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public const string UIGradientChooserName = "PART_" + nameof(UIGradientChooser);

    /// <summary>
    /// Define name of <see cref="UISpinBox"/> for steps count.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public const string UISpinBoxStepsCountName = "PART_UISpinBoxStepsCount";

    /// <summary>
    /// Define name of <see cref="UIColorScaleColorsEditor"/> template item.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public const string UIColorScaleColorsEditorName = "PART_" + nameof(UIColorScaleColorsEditor);

    /// <summary>
    /// Read once in the constructor; when true, OnApplyTemplate returns before looking up parts, so
    /// the designer needs none of them.
    /// </summary>
    private readonly bool _IsInDesignMode;
    /// <summary>
    /// The items the parts edit; both the scale and the colours editor get this same instance as
    /// ItemsSource, and _ItemsHelper pairs it with ItemsSource.
    /// </summary>
    private readonly IList<IUIColorScaleExItem> _Items = new ObservableCollection<IUIColorScaleExItem>();
    /// <summary>
    /// Holds one TemplateWrapperViewModel per non-null template from TemplateItemsSource, plus
    /// _SeparatorHeaderItem while an unsaved custom brush is shown; it is the gradient chooser's
    /// ItemsSource.
    /// </summary>
    private readonly IList<IUIGradientChooserItem> _TemplateItems = new ObservableCollection<IUIGradientChooserItem>();
    /// <summary>
    /// DataContext of the steps spin box; OnItemsOrTemplateItemsChanged writes the count here, and
    /// its PropertyChanged carries the value on into StepsCount.
    /// </summary>
    private readonly StepsCountViewModel _StepsCountValidationViewModel = new StepsCountViewModel();
    /// <summary>
    /// One selection shared by the scale and the colours editor, so selecting items in one part
    /// selects them in the other.
    /// </summary>
    private readonly IList<IUIColorScaleExItem> _SelectedItems = new ObservableCollection<IUIColorScaleExItem>();

    /// <summary>
    /// Template parts; null before the first OnApplyTemplate and while the previous parts are being
    /// unbound.
    /// </summary>
    private UIColorScaleEx _UIColorScaleEx;
    private UIGradientChooser _UIGradientChooser;
    private UISpinBox _UISpinBoxStepsCount;
    private UIColorScaleColorsEditor _UIColorScaleColorsEditor;

    /// <summary>
    /// Pairs ItemsSource (first collection) with _Items (second); both sides have the same element
    /// type, so no converters are passed.
    /// </summary>
    private readonly UICollectionSynchronization<IUIColorScaleExItem, IUIColorScaleExItem> _ItemsHelper;
    /// <summary>
    /// Pairs TemplateItemsSource (first) with _TemplateItems (second), wrapping each template in a
    /// TemplateWrapperViewModel and unwrapping on the way back.
    /// </summary>
    private readonly UICollectionSynchronization<IUIColorScaleTemplate, IUIGradientChooserItem> _TemplateItemsHelper;
    /// <summary>
    /// Starts true so neither OnItemsOrTemplateItemsChanged nor OnSelectedTemplateChanged acts
    /// before OnLoaded; each of them also sets it while working so that the other one returns
    /// early, and OnUnloaded sets it again.
    /// </summary>
    private bool _IsLockUpdate = true;
    /// <summary>
    /// While true, the SelectedTemplate coerce callback returns the current value, so removing
    /// items from the chooser cannot change the selection.
    /// </summary>
    private bool _IsLockSelectedTemplateChange;
    /// <summary>
    /// Starts false, so the StepsCount coerce callback accepts any value until SetStepsCount first
    /// runs; after that it is true except inside SetStepsCount.
    /// </summary>
    private bool _IsLockStepsCount;
    /// <summary>
    /// Header item in _TemplateItems whose ItemsSource holds a single wrapper for the unsaved
    /// custom brush; null when the items match a listed template.
    /// </summary>
    private IUIGradientChooserHeaderItem _SeparatorHeaderItem;

    /// <summary>
    /// Handed to the custom template's wrapper only while CanUserAddTemplates is true; it shows as
    /// the Save button.
    /// </summary>
    private readonly ICommand _SaveCustomTemplateCommand;
    /// <summary>
    /// Handed to top-level template wrappers only while CanUserDeleteTemplates is true; it shows as
    /// the Delete button.
    /// </summary>
    private readonly ICommand<IUIColorScaleTemplate> _DeleteTemplateCommand;

    #endregion

    #region dependency properties

    /// <summary>
    /// Identifies the <see cref="AddTicksMode"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty AddTicksModeProperty = DependencyProperty.Register(nameof(AddTicksMode),
      typeof(EUIColorScaleExAddTicksMode), typeof(UIColorScaleEditor),
      new FrameworkPropertyMetadata(EUIColorScaleExAddTicksMode.DoubleClick));

    /// <summary>
    /// Identifies the <see cref="CanUserAddTemplates"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty CanUserAddTemplatesProperty = DependencyProperty.Register(nameof(CanUserAddTemplates),
      typeof(bool), typeof(UIColorScaleEditor),
      new FrameworkPropertyMetadata(true, (o, e) =>
      {
        // Only the custom template's wrapper carries a save command, so this callback sets or
        // clears it there, which adds or removes its Save button.
        var control = (UIColorScaleEditor) o;
        // With no header item there is nothing to update; AddOrUpdateCustomTemplate reads the flag
        // when it creates the wrapper.
        var headerItem = control._SeparatorHeaderItem;
        if (headerItem != null && ((IList) headerItem.ItemsSource)[0] is TemplateWrapperViewModel item)
          item.SaveCommand = (bool) e.NewValue ? control._SaveCustomTemplateCommand : null;
      }));

    /// <summary>
    /// Identifies the <see cref="CanUserDeleteTemplates"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty CanUserDeleteTemplatesProperty = DependencyProperty.Register(nameof(CanUserDeleteTemplates),
      typeof(bool), typeof(UIColorScaleEditor),
      new FrameworkPropertyMetadata(true, (o, e) =>
      {
        // Updates only the top-level wrappers of _TemplateItems; the custom wrapper nested in the
        // header is not reached, and wrappers created later read the flag in the constructor's
        // mapping delegate.
        var control = (UIColorScaleEditor) o;
        // ToList gives a List so ForEach can be used; a null command removes the wrapper's Delete
        // button through UpdateDeleteButton.
        control._TemplateItems.OfType<TemplateWrapperViewModel>().ToList()
          .ForEach(item => item.DeleteCommand = (bool) e.NewValue ? control._DeleteTemplateCommand : null);
      }));

    /// <summary>
    /// Identifies the <see cref="CanUserDeleteTicks"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty CanUserDeleteTicksProperty = DependencyProperty.Register(nameof(CanUserDeleteTicks),
      typeof(bool), typeof(UIColorScaleEditor), new FrameworkPropertyMetadata(true));

    /// <summary>
    /// Identifies the <see cref="CanUserEditColors"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty CanUserEditColorsProperty = DependencyProperty.Register(nameof(CanUserEditColors),
      typeof(bool), typeof(UIColorScaleEditor), new FrameworkPropertyMetadata(true));

    /// <summary>
    /// Identifies the <see cref="CanUserEditMinMax"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty CanUserEditMinMaxProperty = DependencyProperty.Register(nameof(CanUserEditMinMax),
      typeof(bool), typeof(UIColorScaleEditor),
      new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsMeasure));

    /// <summary>
    /// Identifies the <see cref="CanUserEditStepsCount"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty CanUserEditStepsCountProperty = DependencyProperty.Register(nameof(CanUserEditStepsCount),
      typeof(bool), typeof(UIColorScaleEditor), new PropertyMetadata(false));

    /// <summary>
    /// Identifies the <see cref="CanUserEditTicks"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty CanUserEditTicksProperty = DependencyProperty.Register(nameof(CanUserEditTicks),
      typeof(bool), typeof(UIColorScaleEditor),
      new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsMeasure));

    /// <summary>
    /// Identifies the <see cref="ExportCommand"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ExportCommandProperty = DependencyProperty.Register(nameof(ExportCommand),
      typeof(ICommand), typeof(UIColorScaleEditor));

    /// <summary>
    /// Identifies the <see cref="ImportCommand"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ImportCommandProperty = DependencyProperty.Register(nameof(ImportCommand),
      typeof(ICommand), typeof(UIColorScaleEditor));

    /// <summary>
    /// Identifies the <see cref="ItemsSource"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource),
      typeof(IEnumerable<IUIColorScaleExItem>), typeof(UIColorScaleEditor),
      new FrameworkPropertyMetadata(null, (o, args) =>
        ((UIColorScaleEditor) o)._ItemsHelper.FirstCollection = args.NewValue as IEnumerable<IUIColorScaleExItem>));

    /// <summary>
    /// Identifies the <see cref="Maximum"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum),
      typeof(double), typeof(UIColorScaleEditor),
      new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    /// <summary>
    /// Identifies the <see cref="Minimum"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum),
      typeof(double), typeof(UIColorScaleEditor),
      new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    /// <summary>
    /// Identifies the <see cref="SelectedTemplate"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty SelectedTemplateProperty = DependencyProperty.Register(nameof(SelectedTemplate),
      typeof(IUIColorScaleTemplate), typeof(UIColorScaleEditor),
      new FrameworkPropertyMetadata(UIColorScaleHelpers.RGBTemplate,
        (o, args) => ((UIColorScaleEditor) o).OnSelectedTemplateChanged(),
        (o, value) => ((UIColorScaleEditor) o)._IsLockSelectedTemplateChange ? ((UIColorScaleEditor) o).SelectedTemplate : value));

    /// <summary>
    /// Identifies the <see cref="StepsCount"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty StepsCountProperty = DependencyProperty.Register(nameof(StepsCount),
      typeof(int), typeof(UIColorScaleEditor),
      new PropertyMetadata(0, null,
        (o, value) => ((UIColorScaleEditor) o)._IsLockStepsCount ? ((UIColorScaleEditor) o).StepsCount : value));

    /// <summary>
    /// Identifies the <see cref="TemplateItemsSource"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty TemplateItemsSourceProperty = DependencyProperty.Register(nameof(TemplateItemsSource),
      typeof(IEnumerable<IUIColorScaleTemplate>), typeof(UIColorScaleEditor),
      new FrameworkPropertyMetadata(UIColorScaleHelpers.DefaultTemplates, (o, args) =>
        ((UIColorScaleEditor) o)._TemplateItemsHelper.FirstCollection = args.NewValue as IEnumerable<IUIColorScaleTemplate>));

    /// <summary>
    /// Identifies the <see cref="TickPrecision"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty TickPrecisionProperty = DependencyProperty.Register(nameof(TickPrecision),
      typeof(byte), typeof(UIColorScaleEditor), new FrameworkPropertyMetadata((byte) 4));

    /// <summary>
    /// Identifies the <see cref="TicksAdditionalLabel"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty TicksAdditionalLabelProperty = DependencyProperty.Register(nameof(TicksAdditionalLabel),
      typeof(object), typeof(UIColorScaleEditor), new FrameworkPropertyMetadata());

    /// <summary>
    /// Identifies the <see cref="TicksEditFilter"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty TicksEditFilterProperty = DependencyProperty.Register(nameof(TicksEditFilter),
      typeof(UIColorScaleExTicksEditFilter), typeof(UIColorScaleEditor), new PropertyMetadata());

    #endregion

    #region .ctors

    /// <summary>
    /// Initializes a new instance of the <see cref="UIColorScaleEditor" /> class.
    /// </summary>
    public UIColorScaleEditor()
    {
      // The collections are attached in OnLoaded and detached in OnUnloaded, so a control that is
      // unloaded and loaded again pairs them anew.
      Loaded += OnLoaded;
      Unloaded += OnUnloaded;

      _IsInDesignMode = DesignerProperties.GetIsInDesignMode(this);

      // Created once per control, so CanUser* callbacks and UpdateDeleteButton can compare
      // wrappers' commands against these same instances.
      _SaveCustomTemplateCommand = new RelayCommand(SaveCustomTemplate);
      _DeleteTemplateCommand = new RelayCommand<IUIColorScaleTemplate>(DeleteTemplate);

      // The helper passes its work as a delegate; this runs it at once on the UI thread or with a
      // synchronous Dispatcher.Invoke from any other thread, and ignores null.
      _ItemsHelper = new UICollectionSynchronization<IUIColorScaleExItem, IUIColorScaleExItem>(action =>
      {
        if (action == null)
          return;

        if (Dispatcher.CheckAccess())
          action();
        else
          Dispatcher.Invoke(action);
      })
      {
        // At construction ItemsSource still has its null default; OnLoaded sets both collections
        // again, in the same order.
        SecondCollection = _Items,
        FirstCollection = ItemsSource
      };

      // The second delegate wraps a template, the third gets the template back from a wrapper
      // (null for a header item), and the last is true only for non-null templates.
      _TemplateItemsHelper = new UICollectionSynchronization<IUIColorScaleTemplate, IUIGradientChooserItem>(action =>
      {
        if (action == null)
          return;

        if (Dispatcher.CheckAccess())
          action();
        else
          Dispatcher.Invoke(action);
      }, template =>
      {
        // Each new wrapper takes its delete command from CanUserDeleteTemplates at the moment it
        // is created.
        var viewModel = new TemplateWrapperViewModel(template)
        {
          DeleteCommand = CanUserDeleteTemplates
            ? _DeleteTemplateCommand
            : null
        };
        return viewModel;
      }, wrapperItem => (wrapperItem as TemplateWrapperViewModel)?.Template, template => template != null)
      {
        SecondCollection = _TemplateItems,
        FirstCollection = TemplateItemsSource
      };
      // Locks the first-collection side of the template helper; DeleteTemplate and
      // SaveCustomTemplate change TemplateItemsSource by editing that list directly.
      _TemplateItemsHelper.LockUpdateOfFirstCollection();

      // Both helpers report changes to the same handler, because a change to either the items or
      // the template list can change which template matches.
      _ItemsHelper.Changed += OnItemsOrTemplateItemsChanged;
      _TemplateItemsHelper.Changed += OnItemsOrTemplateItemsChanged;

      // Lets OnDataContextChanged subscribe to the new DataContext's ErrorsChanged so its
      // StepsCount errors can reach the spin box.
      DataContextChanged += OnDataContextChanged;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // Restores the pairings that OnUnloaded removed, second collection first as in the
      // constructor.
      _ItemsHelper.SecondCollection = _Items;
      _ItemsHelper.FirstCollection = ItemsSource;
      _TemplateItemsHelper.SecondCollection = _TemplateItems;
      _TemplateItemsHelper.FirstCollection = TemplateItemsSource;

      // Unlocks and runs one full reconcile, so SelectedTemplate and the custom template reflect
      // the items already present when the control loads.
      _IsLockUpdate = false;
      OnItemsOrTemplateItemsChanged(null, null);

      // Drops the error adorner of this control; StepsCount errors are shown through the spin box
      // binding instead.
      Validation.SetErrorTemplate(this, null);
    }

    #endregion

    #region properties

    /// <summary>
    /// Defines ticks edit filter.
    /// </summary>
    [Category("UI")]
    [Description("Defines ticks edit filter.")]
    public UIColorScaleExTicksEditFilter TicksEditFilter
    {
      get => (UIColorScaleExTicksEditFilter) GetValue(TicksEditFilterProperty);
      set => SetValue(TicksEditFilterProperty, value);
    }

    /// <summary>
    /// Defines suffix of tick label, f.e. 'mm'.
    /// </summary>
    [Category("UI")]
    [Description("Defines suffix of tick label, f.e. 'mm'.")]
    public object TicksAdditionalLabel
    {
      get => GetValue(TicksAdditionalLabelProperty);
      set => SetValue(TicksAdditionalLabelProperty, value);
    }

    /// <summary>
    /// Precision of the values shown on ticks.
    /// </summary>
    [Category("UI")]
    [Description("Precision of the values shown on ticks.")]
    public byte TickPrecision
    {
      get => (byte) GetValue(TickPrecisionProperty);
      set => SetValue(TickPrecisionProperty, value);
    }

    /// <summary>
    /// Possibilities to add ticks.
    /// </summary>
    [Category("UI")]
    [Description("Possibilities to add ticks.")]
    public EUIColorScaleExAddTicksMode AddTicksMode
    {
      get => (EUIColorScaleExAddTicksMode) GetValue(AddTicksModeProperty);
      set => SetValue(AddTicksModeProperty, value);
    }

    /// <summary>
    /// Defines if user can delete template.
    /// </summary>
    [Category("UI")]
    [Description("Defines if user can delete template.")]
    public bool CanUserDeleteTemplates
    {
      get => (bool) GetValue(CanUserDeleteTemplatesProperty);
      set => SetValue(CanUserDeleteTemplatesProperty, value);
    }

    /// <summary>
    /// Defines is user can delete a tick or not.
    /// </summary>
    [Category("UI")]
    [Description("Defines is user can delete a tick or not.")]
    public bool CanUserDeleteTicks
    {
      get => (bool) GetValue(CanUserDeleteTicksProperty);
      set => SetValue(CanUserDeleteTicksProperty, value);
    }

    /// <summary>
    /// Defines if user can save the current gradient as a template.
    /// </summary>
    [Category("UI")]
    [Description("Defines is user can delete a tick or not.")]
    public bool CanUserAddTemplates
    {
      get => (bool) GetValue(CanUserAddTemplatesProperty);
      set => SetValue(CanUserAddTemplatesProperty, value);
    }

    /// <summary>
    /// Defines if user can change colors or not.
    /// </summary>
    [Category("UI")]
    [Description("Defines if user can change colors or not.")]
    public bool CanUserEditColors
    {
      get => (bool) GetValue(CanUserEditColorsProperty);
      set => SetValue(CanUserEditColorsProperty, value);
    }

    /// <summary>
    /// Defines if user can edit min/max or not.
    /// </summary>
    [Category("UI")]
    [Description("Defines if user can edit min/max or not.")]
    public bool CanUserEditMinMax
    {
      get => (bool) GetValue(CanUserEditMinMaxProperty);
      set => SetValue(CanUserEditMinMaxProperty, value);
    }

    /// <summary>
    /// Defines if user can edit a tick or not.
    /// </summary>
    [Category("UI")]
    [Description("Defines if user can edit a tick or not.")]
    public bool CanUserEditTicks
    {
      get => (bool) GetValue(CanUserEditTicksProperty);
      set => SetValue(CanUserEditTicksProperty, value);
    }

    public bool CanUserEditStepsCount
    {
      get => (bool) GetValue(CanUserEditStepsCountProperty);
      set => SetValue(CanUserEditStepsCountProperty, value);
    }

    /// <summary>
    /// Maximum value of the scale.
    /// </summary>
    [Category("UI")]
    [Description("Maximum value of the scale.")]
    public double Maximum
    {
      get => (double) GetValue(MaximumProperty);
      set => SetValue(MaximumProperty, value);
    }

    /// <summary>
    /// Minimum value of the scale.
    /// </summary>
    [Category("UI")]
    [Description("Minimum value of the scale.")]
    public double Minimum
    {
      get => (double) GetValue(MinimumProperty);
      set => SetValue(MinimumProperty, value);
    }

    public ICommand ExportCommand
    {
      get => (ICommand) GetValue(ExportCommandProperty);
      set => SetValue(ExportCommandProperty, value);
    }

    public ICommand ImportCommand
    {
      get => (ICommand) GetValue(ImportCommandProperty);
      set => SetValue(ImportCommandProperty, value);
    }

    /// <summary>
    /// Defines collection of items.
    /// </summary>
    [Category("UI")]
    [Description("Defines collection of items.")]
    public IEnumerable<IUIColorScaleExItem> ItemsSource
    {
      get => (IEnumerable<IUIColorScaleExItem>) GetValue(ItemsSourceProperty);
      set => SetValue(ItemsSourceProperty, value);
    }

    public IEnumerable<IUIColorScaleTemplate> TemplateItemsSource
    {
      get => (IEnumerable<IUIColorScaleTemplate>) GetValue(TemplateItemsSourceProperty);
      set => SetValue(TemplateItemsSourceProperty, value);
    }

    /// <summary>
    /// Provides converter for default template list items to bounded <see cref="IList{T}"/>.
    /// </summary>
    public static IValueConverter DefaultTemplateItemsSourceToList { get; } =
      new DefaultTemplatesToListConverter();

    public IUIColorScaleTemplate SelectedTemplate
    {
      get => (IUIColorScaleTemplate) GetValue(SelectedTemplateProperty);
      set => throw new Exception("An attempt to modify read-only property SelectedTemplate");
    }

    public int StepsCount
    {
      get => (int) GetValue(StepsCountProperty);
      set => throw new Exception("An attempt to modify read-only property StepsCount");
    }

    /// <inheritdoc />
    public override void OnApplyTemplate()
    {
      // Bindings on parts from an earlier template are cleared before new parts are looked up, so
      // old parts stop editing the shared collections and properties.
      if (_UIColorScaleEx != null)
      {
        BindingOperations.ClearBinding(_UIColorScaleEx, ItemsControl.ItemsSourceProperty);
        BindingOperations.ClearBinding(_UIColorScaleEx, UIColorScaleEx.MinimumProperty);
        BindingOperations.ClearBinding(_UIColorScaleEx, UIColorScaleEx.MaximumProperty);
        BindingOperations.ClearBinding(_UIColorScaleEx, UIColorScaleEx.TicksEditFilterProperty);
        BindingOperations.ClearBinding(_UIColorScaleEx, UIColorScaleEx.TicksAdditionalLabelProperty);
        BindingOperations.ClearBinding(_UIColorScaleEx, UIColorScaleEx.TickPrecisionProperty);
        BindingOperations.ClearBinding(_UIColorScaleEx, UIColorScaleEx.AddTicksModeProperty);
        BindingOperations.ClearBinding(_UIColorScaleEx, UIColorScaleEx.CanUserDeleteTicksProperty);
        BindingOperations.ClearBinding(_UIColorScaleEx, UIColorScaleEx.CanUserEditMinMaxProperty);
        BindingOperations.ClearBinding(_UIColorScaleEx, UIColorScaleEx.CanUserEditTicksProperty);
        BindingOperations.ClearBinding(_UIColorScaleEx, UIColorScaleEx.SelectedItemsProperty);
        _UIColorScaleEx.DataContext = null;
        _UIColorScaleEx = null;
      }

      if (_UIColorScaleColorsEditor != null)
      {
        BindingOperations.ClearBinding(_UIColorScaleColorsEditor, UIColorScaleColorsEditor.ItemsSourceProperty);
        BindingOperations.ClearBinding(_UIColorScaleColorsEditor, UIColorScaleColorsEditor.SelectedItemsProperty);
        _UIColorScaleColorsEditor = null;
      }

      if (_UIGradientChooser != null)
      {
        BindingOperations.ClearBinding(_UIGradientChooser, ItemsControl.ItemsSourceProperty);
        BindingOperations.ClearBinding(_UIGradientChooser, UIGradientChooser.SelectedItemProperty);
        _UIGradientChooser.DataContext = null;
        _UIGradientChooser = null;
      }

      if (_UISpinBoxStepsCount != null)
      {
        BindingOperations.ClearBinding(_UISpinBoxStepsCount, UIRange.ValueProperty);
        BindingOperations.ClearBinding(_UISpinBoxStepsCount, IsEnabledProperty);
        _UISpinBoxStepsCount.DataContext = null;
        _UISpinBoxStepsCount = null;

        // Unsubscribed here because the handler is added again at the end of every OnApplyTemplate
        // call.
        _StepsCountValidationViewModel.PropertyChanged -= OnStepsCountValidationViewModelOnPropertyChanged;
      }

      base.OnApplyTemplate();

      // In the designer the parts are not required and no bindings are made.
      if (_IsInDesignMode)
        return;

      ApplyTemplate();

      // Each part is required; a missing or wrongly typed part throws the exception built by
      // UIExceptions.ThrowUITemplateKeyException.
      _UIColorScaleEx = GetTemplateChild(UIColorScaleExName) as UIColorScaleEx;
      if (_UIColorScaleEx is null)
        throw UIExceptions.ThrowUITemplateKeyException(UIColorScaleExName, typeof(UIColorScaleEx));

      _UIGradientChooser = GetTemplateChild(UIGradientChooserName) as UIGradientChooser;
      if (_UIGradientChooser is null)
        throw UIExceptions.ThrowUITemplateKeyException(UIGradientChooserName, typeof(UIGradientChooser));

      _UISpinBoxStepsCount = GetTemplateChild(UISpinBoxStepsCountName) as UISpinBox;
      if (_UISpinBoxStepsCount is null)
        throw UIExceptions.ThrowUITemplateKeyException(UISpinBoxStepsCountName, typeof(UISpinBox));

      _UIColorScaleColorsEditor = GetTemplateChild(UIColorScaleColorsEditorName) as UIColorScaleColorsEditor;
      if (_UIColorScaleColorsEditor is null)
        throw UIExceptions.ThrowUITemplateKeyException(UIColorScaleColorsEditorName, typeof(UIColorScaleColorsEditor));

      // One-way is enough because the collection instance never changes; edits go straight into
      // _Items.
      BindingOperations.SetBinding(_UIColorScaleEx, UIColorScaleEx.ItemsSourceProperty, new Binding
      {
        Source = _Items,
        Mode = BindingMode.OneWay
      });

      // Two-way, so a bound edited in the scale reaches Minimum here and, as the property binds
      // two-way by default, any binding on it.
      BindingOperations.SetBinding(_UIColorScaleEx, UIColorScaleEx.MinimumProperty, new Binding
      {
        Source = this,
        Path = new PropertyPath(MinimumProperty),
        Mode = BindingMode.TwoWay
      });

      BindingOperations.SetBinding(_UIColorScaleEx, UIColorScaleEx.MaximumProperty, new Binding
      {
        Source = this,
        Path = new PropertyPath(MaximumProperty),
        Mode = BindingMode.TwoWay
      });

      BindingOperations.SetBinding(_UIColorScaleEx, UIColorScaleEx.TicksEditFilterProperty, new Binding
      {
        Source = this,
        Path = new PropertyPath(TicksEditFilterProperty),
        Mode = BindingMode.OneWay
      });

      BindingOperations.SetBinding(_UIColorScaleEx, UIColorScaleEx.TicksAdditionalLabelProperty, new Binding
      {
        Source = this,
        Path = new PropertyPath(TicksAdditionalLabelProperty),
        Mode = BindingMode.OneWay
      });

      BindingOperations.SetBinding(_UIColorScaleEx, UIColorScaleEx.TickPrecisionProperty, new Binding
      {
        Source = this,
        Path = new PropertyPath(TickPrecisionProperty),
        Mode = BindingMode.OneWay
      });

      BindingOperations.SetBinding(_UIColorScaleEx, UIColorScaleEx.AddTicksModeProperty, new Binding
      {
        Source = this,
        Path = new PropertyPath(AddTicksModeProperty),
        Mode = BindingMode.OneWay
      });

      BindingOperations.SetBinding(_UIColorScaleEx, UIColorScaleEx.CanUserDeleteTicksProperty, new Binding
      {
        Source = this,
        Path = new PropertyPath(CanUserDeleteTicksProperty),
        Mode = BindingMode.OneWay
      });

      BindingOperations.SetBinding(_UIColorScaleEx, UIColorScaleEx.CanUserEditMinMaxProperty, new Binding
      {
        Source = this,
        Path = new PropertyPath(CanUserEditMinMaxProperty),
        Mode = BindingMode.OneWay
      });

      BindingOperations.SetBinding(_UIColorScaleEx, UIColorScaleEx.CanUserEditTicksProperty, new Binding
      {
        Source = this,
        Path = new PropertyPath(CanUserEditTicksProperty),
        Mode = BindingMode.OneWay
      });

      // The scale and the colours editor (below) bind to the same _SelectedItems instance.
      BindingOperations.SetBinding(_UIColorScaleEx, UIColorScaleEx.SelectedItemsProperty, new Binding
      {
        Source = _SelectedItems
      });

      BindingOperations.SetBinding(_UIColorScaleColorsEditor, UIColorScaleColorsEditor.ItemsSourceProperty, new Binding
      {
        Source = _Items,
        Mode = BindingMode.OneWay
      });

      BindingOperations.SetBinding(_UIColorScaleColorsEditor, UIColorScaleColorsEditor.SelectedItemsProperty, new Binding
      {
        Source = _SelectedItems
      });

      BindingOperations.SetBinding(_UIGradientChooser, ItemsControl.ItemsSourceProperty, new Binding
      {
        Source = _TemplateItems,
        Mode = BindingMode.OneWay
      });

      // The converter maps SelectedTemplate to the chooser's matching wrapper and unwraps on the
      // way back; the chooser's pick reaches SelectedTemplate through SetValue and so runs
      // OnSelectedTemplateChanged.
      BindingOperations.SetBinding(_UIGradientChooser, UIGradientChooser.SelectedItemProperty, new Binding
      {
        Source = this,
        Path = new PropertyPath(SelectedTemplateProperty),
        Mode = BindingMode.TwoWay,
        Converter = new TemplateToWrapperConverter(this)
      });

      // The path "StepsCount" resolves against this DataContext; NotifyOnValidationError raises
      // Validation.Error when the value has errors.
      _UISpinBoxStepsCount.DataContext = _StepsCountValidationViewModel;
      BindingOperations.SetBinding(_UISpinBoxStepsCount, UIRange.ValueProperty, new Binding("StepsCount")
      {
        Mode = BindingMode.TwoWay,
        NotifyOnValidationError = true
      });
      // CanUserEditStepsCount defaults to false, so the spin box is disabled unless the caller
      // turns it on.
      BindingOperations.SetBinding(_UISpinBoxStepsCount, IsEnabledProperty, new Binding
      {
        Source = this,
        Path = new PropertyPath(CanUserEditStepsCountProperty),
        Mode = BindingMode.OneWay
      });

      _StepsCountValidationViewModel.PropertyChanged += OnStepsCountValidationViewModelOnPropertyChanged;
    }

    protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
    {
      // Locks first so clearing the collections below does not start template matching.
      _IsLockUpdate = true;

      // The header item lives in _TemplateItems, which is cleared below, so the reference is
      // dropped with it.
      _SeparatorHeaderItem = null;

      // Each helper is detached before its internal collection is cleared, so Clear empties only
      // the internal copies and not the caller's ItemsSource or TemplateItemsSource.
      _TemplateItemsHelper.SecondCollection = null;
      _TemplateItemsHelper.FirstCollection = null;
      _TemplateItems.Clear();

      _ItemsHelper.SecondCollection = null;
      _ItemsHelper.FirstCollection = null;
      _Items.Clear();
    }

    /// <summary>
    /// Runs synchronously on the dispatcher thread so it can be called from any thread; it also
    /// performs the unload cleanup.
    /// </summary>
    public void Dispose()
    {
      Dispatcher.Invoke(() =>
      {
        Loaded -= OnLoaded;
        Unloaded -= OnUnloaded;
        OnUnloaded(this, null);

        _ItemsHelper.Changed -= OnItemsOrTemplateItemsChanged;
        _TemplateItemsHelper.Changed -= OnItemsOrTemplateItemsChanged;

        DataContextChanged -= OnDataContextChanged;
        // Only the current DataContext is unsubscribed.
        if (DataContext is INotifyDataErrorInfo notifyErrorsChanged)
          notifyErrorsChanged.ErrorsChanged -= OnErrorsChanged;
      });
    }

    /// <summary>
    /// Sets <see cref="SelectedTemplate"/> update <see cref="DependencyProperty"/> value.
    /// </summary>
    /// <param name="value">Value.</param>
    protected void SetSelectedTemplate(IUIColorScaleTemplate value)
    {
      // The public setter throws, so code inside the control sets the value here; the coerce
      // callback still drops the value while _IsLockSelectedTemplateChange is true.
      SetValue(SelectedTemplateProperty, value);
    }

    /// <summary>
    /// Sets <see cref="StepsCount"/> update <see cref="DependencyProperty"/> value.
    /// </summary>
    /// <param name="value">Value.</param>
    protected void SetStepsCount(int value)
    {
      // Opens the coerce lock for one SetValue; a later outside SetValue(StepsCountProperty, 7) is
      // coerced back to the current count.
      _IsLockStepsCount = false;
      SetValue(StepsCountProperty, value);
      _IsLockStepsCount = true;
    }

    /// <summary>
    /// Reconciles after the items or templates change: it locks, builds a brush from _Items,
    /// selects the first template in TemplateItemsSource with an equal brush, then either shows the
    /// custom template (no match) or removes it (a match while the header is shown). Setting the
    /// lock first makes OnSelectedTemplateChanged return early, so selecting a template here does
    /// not rebuild the items.
    /// </summary>
    private void OnItemsOrTemplateItemsChanged(object sender, string propertyName)
    {
      if (!_IsLockUpdate)
      {
        _IsLockUpdate = true;

        // The template helper may have rebuilt _TemplateItems without the header item, so a
        // reference to a header no longer listed is dropped.
        if (_SeparatorHeaderItem != null && !_TemplateItems.Contains(_SeparatorHeaderItem))
          _SeparatorHeaderItem = null;

        var brush = UIColorScaleHelpers.ConvertItemsToBrushData(_Items);

        // A null entry in TemplateItemsSource is skipped; brushes are compared after ToBrush
        // through UIColorsHelpers.Equals, not by reference.
        SetSelectedTemplate(TemplateItemsSource?.FirstOrDefault(item => {
          return item != null && UIColorsHelpers.Equals(item.Brush.ToBrush(), brush.ToBrush());
        }));

        // A null brush from ConvertItemsToBrushData leaves SelectedTemplate null and shows no
        // custom template.
        if (SelectedTemplate is null && brush != null)
          AddOrUpdateCustomTemplate(brush);
        else if (SelectedTemplate != null && _SeparatorHeaderItem != null)
          RemoveCustomTemplate();

        _IsLockUpdate = false;
      }

      // Runs even while locked. Items whose Range is positive or negative infinity are left out,
      // e.g. five items with one at +∞ give 4; the view model then passes the value on to
      // StepsCount.
      _StepsCountValidationViewModel.StepsCount = _Items.Count(i => !double.IsInfinity(i.Range));
    }

    /// <summary>
    /// Runs from the SelectedTemplate change callback and does nothing while _IsLockUpdate is set,
    /// that is before OnLoaded, during unload, or when the change came from
    /// OnItemsOrTemplateItemsChanged.
    /// </summary>
    private void OnSelectedTemplateChanged()
    {
      if (!_IsLockUpdate)
      {
        // Both sides of the items helper are locked while _Items is cleared and refilled, and the
        // whole result is pushed to ItemsSource once at the end; Changed events raised meanwhile
        // only refresh the steps count.
        _ItemsHelper.LockUpdateOfBoth();
        _IsLockUpdate = true;

        _Items.Clear();
        // Only a gradient brush with both bounds set gives items; otherwise _Items stays empty,
        // e.g. while Minimum or Maximum is still NaN.
        if (SelectedTemplate?.Brush is UIGradientBrushData gradient &&
          !(double.IsNaN(Maximum) || double.IsNaN(Minimum)))
        {
          // The span is the absolute difference, e.g. Minimum 10 and Maximum 30 give 20, and so do
          // Minimum 30 and Maximum 10.
          var items = UIColorScaleHelpers.ConvertBrushDataToItems(gradient, Math.Abs(Maximum - Minimum));
          foreach (var item in items)
            _Items.Add(item);
        }

        _ItemsHelper.UnlockUpdateOfBothAndUpdateFirstCollection();

        if (!(_SeparatorHeaderItem is null) && SelectedTemplate != ((IList) _SeparatorHeaderItem.ItemsSource)[0])
          RemoveCustomTemplate();

        _IsLockUpdate = false;
      }
    }

    /// <summary>
    /// Runs from a wrapper's Delete button. The chooser's items are rebuilt from the source
    /// afterwards; only a source that implements IList&lt;IUIColorScaleTemplate&gt; is edited, and
    /// any other enumerable keeps the template.
    /// </summary>
    private void DeleteTemplate(IUIColorScaleTemplate item)
    {
      _TemplateItemsHelper.LockUpdateOfBoth();
      // While the template disappears the chooser may lose its selected item; the lock keeps
      // SelectedTemplate as it is.
      _IsLockSelectedTemplateChange = true;
      if (TemplateItemsSource is IList<IUIColorScaleTemplate> list)
        list.Remove(item);
      _IsLockSelectedTemplateChange = false;
      _TemplateItemsHelper.UnlockUpdateOfBothAndUpdateSecondCollection();
    }

    /// <summary>
    /// Called only from OnItemsOrTemplateItemsChanged while _IsLockUpdate is set, so selecting the
    /// custom template here does not rebuild the items.
    /// </summary>
    private void AddOrUpdateCustomTemplate(UIBrushData brush)
    {
      if (_SeparatorHeaderItem == null)
      {
        // Created once and reused; it holds one wrapper around a new template that cannot be
        // deleted, named from resources, with a Save button if CanUserAddTemplates is true.
        _SeparatorHeaderItem = new UIGradientChooserHeaderItem
        {
          ItemsSource = new ObservableCollection<TemplateWrapperViewModel>()
        };
        var list = (IList<TemplateWrapperViewModel>) _SeparatorHeaderItem.ItemsSource;
        list.Add(new TemplateWrapperViewModel(new UIColorScaleTemplateViewModel {CanDelete = false, Name = Properties.Resources.UIColorScaleEditorTemplateNew})
        {
          SaveCommand = CanUserAddTemplates
            ? _SaveCustomTemplateCommand
            : null
        });

        _TemplateItems.Add(_SeparatorHeaderItem);
      }

      // Every call replaces the custom template's brush with the current one and selects that
      // template.
      var viewModel = ((IList<TemplateWrapperViewModel>) _SeparatorHeaderItem.ItemsSource)[0];
      ((UIColorScaleTemplateViewModel) viewModel.Template).Brush = brush;
      SetSelectedTemplate(viewModel.Template);
    }

    /// <summary>
    /// Removing the header may take the chooser's selected item away; the coerce lock keeps
    /// SelectedTemplate from changing meanwhile.
    /// </summary>
    private void RemoveCustomTemplate()
    {
      _IsLockSelectedTemplateChange = true;
      _TemplateItems.Remove(_SeparatorHeaderItem);
      _SeparatorHeaderItem = null;
      _IsLockSelectedTemplateChange = false;
    }

    /// <summary>
    /// Runs from the custom wrapper's Save button: the custom template becomes deletable, leaves
    /// the header and is appended to the source list; the header is removed in every case, so with
    /// a source that is not an IList the custom template is dropped.
    /// </summary>
    private void SaveCustomTemplate()
    {
      if (TemplateItemsSource is IList<IUIColorScaleTemplate> list)
        if (((IList) _SeparatorHeaderItem.ItemsSource)[0] is TemplateWrapperViewModel item)
        {
          var itemx = (UIColorScaleTemplateViewModel)item.Template;
          itemx.CanDelete = true;
          ((IList) _SeparatorHeaderItem.ItemsSource).RemoveAt(0);
          list.Add(itemx);
        }

      RemoveCustomTemplate();
    }

    /// <summary>
    /// Only StepsCount changes matter. InvokeAsync at Send priority queues the update ahead of
    /// lower-priority work, then pushes the value into StepsCount and refreshes the spin box from
    /// the view model.
    /// </summary>
    private void OnStepsCountValidationViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(StepsCountViewModel.StepsCount))
        Dispatcher.InvokeAsync(() =>
        {
          SetStepsCount(((StepsCountViewModel) sender).StepsCount);
          _UISpinBoxStepsCount?.GetBindingExpression(UIRange.ValueProperty)?.UpdateTarget();
        }, System.Windows.Threading.DispatcherPriority.Send);
    }

    /// <summary>
    /// Subscribes only when the new DataContext implements INotifyDataErrorInfo.
    /// </summary>
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (e.NewValue is INotifyDataErrorInfo controlViewModel)
        controlViewModel.ErrorsChanged += OnErrorsChanged;
    }

    /// <summary>
    /// Errors are read under the name "StepsCount", so the DataContext must report its steps-count
    /// errors under that exact name for them to show.
    /// </summary>
    private void OnErrorsChanged(object s, DataErrorsChangedEventArgs args)
    {
      _StepsCountValidationViewModel.ChangeErrors(((INotifyDataErrorInfo) s).GetErrors(nameof(StepsCountViewModel.StepsCount)));
    }

    #endregion

    #region definitions

    /// <summary>
    /// Source of the spin box value: holds the count of finite-range items and the errors copied
    /// from the outer DataContext.
    /// </summary>
    private class StepsCountViewModel : UIViewModel
    {
      #region fields

      private int _StepsCountValue;

      #endregion

      #region properties and events

      public int StepsCount
      {
        get => _StepsCountValue;
        set => SetProperty(ref _StepsCountValue, value);
      }
      
      #endregion

      #region methods

      /// <summary>
      /// Replaces all errors under the StepsCount name; an empty sequence clears them, and each
      /// entry is cast to IUIPropertyErrorInfo, so an entry of any other type throws
      /// InvalidCastException.
      /// </summary>
      internal void ChangeErrors(IEnumerable errors)
      {
        Errors.Clear();
        foreach (object error in errors)
          Errors.Add(new Pair<string, IUIPropertyErrorInfo>(GetName(() => StepsCount), (IUIPropertyErrorInfo)error));
      }

      #endregion
    }

    /// <summary>
    /// View model for template item.
    /// </summary>
    private class TemplateWrapperViewModel : UIViewModel, IUIGradientChooserBrushExtendedContentItem
    {
      #region fields

      /// <summary>
      /// Either a toolbar view model holding the Save and Delete buttons, or null when there are no
      /// buttons.
      /// </summary>
      private object _ExtendedContent;

      private ICommand _SaveCommand;

      private ICommand<IUIColorScaleTemplate> _DeleteCommand;

      #endregion

      #region .ctors

      /// <summary>
      /// Initializes a new instance of the <see cref="TemplateWrapperViewModel"/> class.
      /// </summary>
      public TemplateWrapperViewModel(IUIColorScaleTemplate template)
      {
        // Subscribes to the template when it notifies, so renames, brush changes and CanDelete
        // changes show through the wrapper.
        Template = template;
        if (Template is INotifyPropertyChanged findOutSubscribe)
          findOutSubscribe.PropertyChanged += OnPropertyChanged;
      }

      /// <summary>
      /// Maps template names onto wrapper ones: Name to ToolTip, Brush, CanRename and CanDelete; a
      /// CanDelete change also adds or removes the Delete button.
      /// </summary>
      private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
      {
        if (args.PropertyName == nameof(Template.Name))
          OnPropertyChanged(() => ToolTip);

        if (args.PropertyName == nameof(Template.Brush))
          OnPropertyChanged(() => Brush);

        if (args.PropertyName == nameof(Template.CanRename))
          OnPropertyChanged(() => CanRename);

        if (args.PropertyName == nameof(Template.CanDelete))
        {
          OnPropertyChanged(() => CanDelete);
          UpdateDeleteButton(_DeleteCommand, _DeleteCommand);
        }
      }

      /// <summary>
      /// Adds a Delete button when the template can be deleted and a command is given, creating the
      /// toolbar if needed; otherwise removes the button bound to oldCommand and drops the toolbar
      /// once it is empty. Single throws InvalidOperationException unless exactly one button has
      /// that command.
      /// </summary>
      private void UpdateDeleteButton(ICommand oldCommand, ICommand newCommand)
      {
        var toolbarContentViewModel = ExtendedContent as UIGradientChooserToolbarViewModel;
        if (CanDelete && newCommand != null)
        {
          if (toolbarContentViewModel is null)
            ExtendedContent = toolbarContentViewModel = new UIGradientChooserToolbarViewModel();
          toolbarContentViewModel.Items.Add(new UIGradientChooserToolbarItemViewModel
          {
            Icon = EUIIconsInternal.Trash,
            ToolTip = Properties.Resources.UIColorScaleEditorTemplateDelete,
            Command = _DeleteCommand,
            CommandParameter = Template
          });
        }
        else if (toolbarContentViewModel != null)
        {
          if (oldCommand != null)
            toolbarContentViewModel.Items.Remove(toolbarContentViewModel.Items.Single(item => item.Command == oldCommand));
          if (toolbarContentViewModel.Items.Count == 0)
            ExtendedContent = null;
        }
      }

      #endregion

      #region properties and events

      public IUIColorScaleTemplate Template { get; }

      /// <summary>
      /// Brush, CanRename and CanDelete read the template on every call.
      /// </summary>
      public UIBrushData Brush => Template.Brush;

      public bool CanRename => Template.CanRename;

      public bool CanDelete => Template.CanDelete;

      /// <summary>
      /// Editing the tooltip renames the template; a value that is not a string sets the name to
      /// null.
      /// </summary>
      public object ToolTip
      {
        get => Template.Name;
        set => Template.Name = value as string;
      }

      /// <summary>
      /// Always true; assignments are ignored.
      /// </summary>
      public bool IsEnabled
      {
        get => true;
        set { }
      }

      public object ExtendedContent
      {
        get => _ExtendedContent;
        private set => SetProperty(ref _ExtendedContent, value);
      }

      /// <summary>
      /// On a change, removes the button bound to the old command, stores the new one and adds a
      /// Save button for it; clearing the command drops the toolbar once it has no buttons.
      /// </summary>
      public ICommand SaveCommand
      {
        get => _SaveCommand;
        set
        {
          if (_SaveCommand != value)
          {
            var toolbarContentViewModel = ExtendedContent as UIGradientChooserToolbarViewModel;
            if (_SaveCommand != null)
              toolbarContentViewModel?.Items.Remove(toolbarContentViewModel.Items.Single(item => item.Command == _SaveCommand));
            _SaveCommand = value;

            if (_SaveCommand != null)
            {
              if (toolbarContentViewModel is null)
                ExtendedContent = toolbarContentViewModel = new UIGradientChooserToolbarViewModel();
              toolbarContentViewModel.Items.Add(new UIGradientChooserToolbarItemViewModel
              {
                Icon = EUIIconsInternal.Save,
                ToolTip = Properties.Resources.UIColorScaleEditorTemplateSave,
                Command = _SaveCommand
              });
            }
            else if (toolbarContentViewModel != null)
              if(toolbarContentViewModel.Items.Count == 0)
                ExtendedContent = null;
          }
        }
      }

      /// <summary>
      /// The first argument is evaluated before the assignment in the second, so UpdateDeleteButton
      /// receives the previous command as oldCommand and the new one as newCommand.
      /// </summary>
      public ICommand<IUIColorScaleTemplate> DeleteCommand
      {
        get => _DeleteCommand;
        set
        {
          if (_DeleteCommand != value)
            UpdateDeleteButton(_DeleteCommand, _DeleteCommand = value);
        }
      }

      #endregion
    }

    /// <summary>
    /// Maps SelectedTemplate to the chooser item that shows it; it needs the parent to search the
    /// parent's _TemplateItems.
    /// </summary>
    private class TemplateToWrapperConverter : IValueConverter
    {
      #region fields

      private readonly UIColorScaleEditor _Parent;

      #endregion

      #region .ctors

      /// <summary>
      /// Initializes a new instance of the <see cref="TemplateToWrapperConverter"/> class.
      /// </summary>
      public TemplateToWrapperConverter(UIColorScaleEditor parent)
      {
        _Parent = parent;
      }

      #endregion

      #region methods

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
        // A null value or a non-template gives null, so the chooser shows nothing selected.
        if (!(value is IUIColorScaleTemplate template))
          return null;

        // search in first level
        var result = _Parent._TemplateItems
          .OfType<TemplateWrapperViewModel>()
          .FirstOrDefault(item => UIColorsHelpers.Equals(item.Brush.ToBrush(), template.Brush.ToBrush()));
        // Top-level wrappers are searched first, then wrappers nested in header items such as the
        // custom template; matching is by equal brush, so with two templates of the same brush the
        // first found is returned.
        if (result is null)
        {
          // search in child
          result = _Parent._TemplateItems
            .OfType<IUIGradientChooserHeaderItem>()
            .SelectMany(item => item.ItemsSource)
            .OfType<TemplateWrapperViewModel>()
            .FirstOrDefault(item => UIColorsHelpers.Equals(item.Brush.ToBrush(), template.Brush.ToBrush()));
        }
        return result;
      }

      /// <summary>
      /// Unwraps a wrapper; a header item or null gives null.
      /// </summary>
      public object ConvertBack(object value, Type targetType, object parameter,
        CultureInfo culture)
      {
        return (value as TemplateWrapperViewModel)?.Template;
      }

      #endregion
    }

    /// <summary>
    /// Provides converter for default template list items to bounded <see cref="IList{T}"/>.
    /// </summary>
    private class DefaultTemplatesToListConverter : IValueConverter
    {
      /// <inheritdoc />
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is IEnumerable<IUIColorScaleTemplate> enumerable ? new List<IUIColorScaleTemplate>(enumerable) : null;

      /// <inheritdoc />
      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    #endregion
  }
}
