/*
 * Presents a settings step whose sub-pages come from the component model service, sorted by their
 * Index and built lazily on the first read of Items. The step keeps one selected page, shows it as
 * the main area content and copies that page's vertical-scroll flag onto itself. A weak property
 * listener watches each page's availability and scroll flag, and moves the selection to the first
 * available page when the selected one becomes unavailable. OnInitialization creates this step's
 * Region and then initializes each page against it. Culture changes on the settings service
 * refresh the localized tooltip.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.ViewModels.Helpers;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.ZuiIcons.Enumerations;
using UIResources = Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

[ExcludeFromCodeCoverage]
[ViewModelExport(typeof(ISettingsStepUiContract))]
internal class SettingsStepViewModel : StepViewModel<ISettingsStepItem>, ISettingsStepUiContract
{
  /// <summary>
  /// Fixed display position, assigned to Index in the constructor.
  /// </summary>
  private const int _DISPLAY_INDEX = 4;

  private bool _IsInitItems;
  private double _ExplorerAreaWidth = 232;
  private ThreadSafeObservableCollection<ISettingsStepItem> _Items;
  private ISettingsStepItem _SelectedItem;
  /// <summary>
  /// Created in InitItems; its PropertyChanged event reaches OnSettingsStepItemPropertyChanged for
  /// the two property names registered there.
  /// </summary>
  private IUIWeakPropertyEventListeners _SettingsStepItemIsAvailableEventListeners;

  private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
  private readonly IRegistryServiceContract _RegistryService;
  private readonly ISettingsServiceContract _SettingsService;
  private readonly IUIWeakEventListenerService _WeakEventListenerService;
  private readonly ILogger<SettingsStepViewModel> _Logger;

  #region Constructors

  [ImportingConstructor]
  public SettingsStepViewModel(
    [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
    [Import] IRegistryServiceContract registryService,
    [Import] ISettingsServiceContract settingsService,
    [Import] IUIWeakEventListenerService weakEventListenerService,
    [Import] ILoggerFactory loggerFactory,
    [Import] ITelemetryLoggerFactory telemetryLoggerFactory)
    : base(null, "Settings", EUIZuiIcons.Settings, StepGroup.ALL, settingsService, weakEventListenerService, loggerFactory, telemetryLoggerFactory)
  {
    _SimpleComponentModelService = simpleComponentModelService;
    _RegistryService = registryService;
    _SettingsService = settingsService;
    _WeakEventListenerService = weakEventListenerService;

    Index = _DISPLAY_INDEX;
    ToolTip = UIResources.ResourcesLocalization.Localize(UIResources.LocalizationKey.TooltipSettings, _SettingsService.CultureInfo);

    // Keeps the tooltip in step with culture changes; see OnSettingsServicePropertyChanged.
    _SettingsService.PropertyChanged += OnSettingsServicePropertyChanged;

    _Logger = new Logger<SettingsStepViewModel>(loggerFactory);
    _Logger.LogTrace("ViewModel is created");
  }

  public override bool OnInitialization(IRegion ancestorRegion, Action<string> progressObserver = null)
  {
    ArgumentNullException.ThrowIfNull(ancestorRegion, nameof(ancestorRegion));

    // Detaches the handler from an earlier Region, so repeated initialization does not leave the
    // old region raising events into this view model.
    if (Region is not null)
    {
      Region.PropertyChanged -= OnRegionPropertyChanged;
    }

    // Parent and children are passed as delegates; the children delegate reads Items, so running
    // it builds the pages if they do not exist yet. The activation delegate only selects this step
    // and finishes at once.
    Region = new Region(RegionName, () => (Region)ancestorRegion, () => [.. Items.Select(item => (Region)item.Region)], () => IsSelected, () =>
    {
      IsSelected = true;
      return Task.CompletedTask;
    }, GetBadgeCount);
    Region.PropertyChanged += OnRegionPropertyChanged;

    // All stops at the first page whose initialization returns false, so later pages are not
    // initialized and the method returns false.
    return Items.All(step => step.OnInitialization(Region, progressObserver));
  }

  #endregion
  #region Methods

  public override void OnIsSelectedChanged()
  {
    // Falls back to false when no page is selected.
    IsMainAreaVerticallyScrollable = SelectedItem?.IsMainAreaVerticallyScrollable ?? false;

    // Leaving the step revokes admin rights through the registry service; selecting it grants
    // nothing.
    if (!IsSelected)
    {
      _RegistryService.RevokeAdminRights();
    }

    base.OnIsSelectedChanged();
  }

  private ThreadSafeObservableCollection<ISettingsStepItem> InitItems()
  {
    // OrderBy is stable, so pages with equal Index keep the order the service returned them in.
    var items = new ThreadSafeObservableCollection<ISettingsStepItem>(_SimpleComponentModelService
                                                                      .GetContractedViewModelsWithException<ISettingsStepItem>(1, 1)
                                                                      .OrderBy(item => item.Index));

    // The first page becomes selected, or null when there are none; this assignment also raises
    // MainAreaContent.
    SelectedItem = items.FirstOrDefault();
    IsMainAreaVerticallyScrollable = SelectedItem?.IsMainAreaVerticallyScrollable ?? false;

    _SettingsStepItemIsAvailableEventListeners = _WeakEventListenerService.CreateWeakPropertyEventListeners();
    _SettingsStepItemIsAvailableEventListeners.PropertyChanged += OnSettingsStepItemPropertyChanged;
    // Only these two property names are registered, which is why the handler treats any other name
    // as an error.
    _SettingsStepItemIsAvailableEventListeners.Register(items, nameof(IUiContract.IsAvailable), nameof(ISettingsStepItem.IsMainAreaVerticallyScrollable));

    return items;
  }

  private void OnSettingsStepItemPropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    switch (e.PropertyName)
    {
      // Reacts only when the selected page is unavailable, whichever page raised the event. For
      // example, if A is selected and becomes unavailable while B and C are available, B is
      // selected. If no page is available, SelectedItem becomes null.
      case nameof(IUiContract.IsAvailable) when SelectedItem?.IsAvailable is false:
        SelectedItem = Items.FirstOrDefault(item => item.IsAvailable);
        break;

      // This case runs only when the selected page is itself selected. It copies the scroll flag
      // from the page that raised the change, which must be the selected one.
      case nameof(ISettingsStepItem.IsMainAreaVerticallyScrollable) when ReferenceEquals(sender, SelectedItem) && SelectedItem.IsSelected:
        IsMainAreaVerticallyScrollable = ((ISettingsStepItem)sender).IsMainAreaVerticallyScrollable;
        break;

      // Changes that fail the guards above are ignored, such as another page's availability or the
      // scroll flag of a page that is not selected.
      case nameof(IUiContract.IsAvailable):
      case nameof(ISettingsStepItem.IsMainAreaVerticallyScrollable):
        break;

      // Reached only for a name other than the two registered ones.
      default:
        throw new InvalidOperationException($"Unexpected Property change for '{e.PropertyName}'");
    }
  }

  [ExcludeFromCodeCoverage]
  private void ResetItems()
  {
    _SelectedItem = null;
    _Items = null;
    _IsInitItems = false;
    OnPropertyChanged(nameof(Items));
    OnPropertyChanged(nameof(SelectedItem));
    OnPropertyChanged(nameof(MainAreaContent));
  }

  private void OnSettingsServicePropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    switch (e.PropertyName)
    {
      // Only culture changes matter; other settings properties fall through the switch.
      case nameof(_SettingsService.Culture):
        ToolTip = UIResources.ResourcesLocalization.Localize(UIResources.LocalizationKey.TooltipSettings, _SettingsService.CultureInfo);
        break;
    }
  }

  #endregion
  #region Properties

  public IReadOnlyObservableCollection<ISettingsStepItem> Items
  {
    get
    {
      if (!_IsInitItems)
      {
        // The flag is set before InitItems runs, so a read of Items made again during InitItems
        // returns the still-null field instead of building the collection a second time.
        _IsInitItems = true;
        _Items = InitItems();
      }

      return _Items;
    }
  }

  public ISettingsStepItem SelectedItem
  {
    get => _SelectedItem;
    set
    {
      // MainAreaContent is announced only when SetProperty reports a real change, so assigning the
      // same page raises nothing.
      if (SetProperty(ref _SelectedItem, value))
      {
        OnPropertyChanged(nameof(MainAreaContent));
      }
    }
  }

  [ExcludeFromCodeCoverage]
  public double ExplorerAreaWidth
  {
    get => _ExplorerAreaWidth;
    set => SetProperty(ref _ExplorerAreaWidth, value);
  }

  [ExcludeFromCodeCoverage]
  public override ISettingsStepItem MainAreaContent
    => SelectedItem;

  [ExcludeFromCodeCoverage]
  IReadOnlyList<IHeadered> IHeaderedItems.Items
    => Items;

  #endregion
}
