using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.ViewModels.Helpers;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

/// <summary>
///   Represents an item in the available software bundle.
/// </summary>
/// <seealso cref="HeaderedItemsViewModel{IAvailableSoftwareUiContract}" />
/// <seealso cref="IAvailableSoftwareBundleItemUiContract" />
/// <seealso cref="ILazyInitialization{TParam}" />
[ViewModelExport(typeof(IAvailableSoftwareBundleItemUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class AvailableSoftwareBundleItemViewModel : HeaderedItemsViewModel<IAvailableSoftwareUiContract>, IAvailableSoftwareBundleItemUiContract, ILazyInitialization<(IEnumerable<ISoftware> SoftwareBundle, IAvailableApplicationsStepAreaUiContract Parent)>
{
  #region fields
  /// <summary>
  ///   The simple component model service.
  /// </summary>
  private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

  /// <summary>
  ///   The settings service.
  /// </summary>
  private readonly ISettingsServiceContract _SettingsService;

  private IAvailableSoftwareUiContract _SelectedItem;

  /// <summary>
  ///   The settings listener.
  /// </summary>
  private readonly IUIWeakPropertyEventListener _SettingsListener;

  /// <summary>
  ///   The logger.
  /// </summary>
  private readonly ILogger<AvailableSoftwareBundleItemViewModel> _Logger;

  /// <summary>
  ///   The software bundle.
  /// </summary>
  private List<ISoftware> _SoftwareBundle;

  /// <summary>
  ///   The old items.
  /// </summary>
  private IReadOnlyList<IAvailableSoftwareUiContract> _OldItems = [];

  /// <summary>
  ///   The parent.
  /// </summary>
  private IAvailableApplicationsStepAreaUiContract _Parent;

  private bool _AreDescendantRegionsInitialized;
  #endregion

  #region constructors and destructors
  /// <summary>
  ///   Initializes a new instance of the <see cref="AvailableSoftwareBundleItemViewModel" /> class.
  /// </summary>
  /// <param name="simpleComponentModelService">The simple component model service.</param>
  /// <param name="settingsService">The settings service.</param>
  /// <param name="weakEventListenerService">The weak event listener service.</param>
  /// <param name="loggerFactory">The logger factory.</param>
  [ImportingConstructor]
  public AvailableSoftwareBundleItemViewModel([Import] ISimpleComponentModelServiceContract simpleComponentModelService, [Import] ISettingsServiceContract settingsService, [Import] IUIWeakEventListenerService weakEventListenerService, [Import] ILoggerFactory loggerFactory)
  {
    _SimpleComponentModelService = simpleComponentModelService;
    _SettingsService = settingsService;
    _SettingsListener = weakEventListenerService.CreateWeakPropertyEventListener();
    _SettingsListener.PropertyChanged += OnSettingsServicePropertyChanged;
    _Logger = new Logger<AvailableSoftwareBundleItemViewModel>(loggerFactory);
    _Logger.LogTrace("ViewModel is created");
  }

  #endregion

  #region Interface implementations
  /// <summary>
  ///   Lazies the initialize.
  /// </summary>
  /// <param name="parameters">The parameters.</param>
  /// <exception cref="ArgumentNullException">SoftwareBundle is null</exception>
  public void LazyInitialize((IEnumerable<ISoftware> SoftwareBundle, IAvailableApplicationsStepAreaUiContract Parent) parameters)
  {
    // Runs once; later bundle changes go through Update instead.
    if (IsInitialized) return;
    // Copied to a list because the bundle is enumerated many times: grouping, header, security
    // flag.
    _SoftwareBundle = parameters.SoftwareBundle?.ToList() ?? throw new ArgumentNullException(nameof(parameters), "SoftwareBundle is null");
    // Name, and so RegionName, comes from the first release; an empty bundle leaves both null.
    Name = _SoftwareBundle.FirstOrDefault()?.Name;
    RegionName = Name;
    _Parent = parameters.Parent;
    // Starts forwarding "Culture" changes so the header relocalizes; the listener is weak so the
    // settings service does not keep this view model alive.
    _SettingsListener.Register(_SettingsService, "Culture");
    IsInitialized = true;
    _Logger.LogTrace("ViewModel is lazy initialized, type: {type}", GetType().Name);
  }

  /// <summary>
  ///   Updates the specified bundle.
  /// </summary>
  /// <param name="bundle">The bundle.</param>
  public void Update(IEnumerable<ISoftware> bundle)
  {
    // Items are rebuilt from the new bundle; matching versions keep their view models through
    // ResetItems.
    _SoftwareBundle = bundle.ToList();
    ResetItems();
    OnPropertyChanged(nameof(Items));
    OnPropertyChanged(nameof(HasSecurityUpdatesInOtherMajorVersions));
  }
  #endregion

  /// <summary>
  /// Initializes the region of this instance.
  /// </summary>
  /// <param name="ancestorRegion">The parent region.</param>
  /// <param name="progressObserver">The progress observer.</param>
  /// <returns><see langword="true" />.</returns>
  /// <exception cref="System.ArgumentNullException">ancestorRegion</exception>
  public bool OnInitialization(IRegion ancestorRegion, Action<string> progressObserver = null)
  {
    ArgumentNullException.ThrowIfNull(ancestorRegion, nameof(ancestorRegion));
    // Unhooks the old region before it is replaced so its badge changes no longer raise
    // notifications here.
    if (Region is not null) Region.PropertyChanged -= OnRegionPropertyChanged;
    Region = new Region(RegionName, () => (Region)ancestorRegion, () =>
      {
        // Items are initialized against this region once, and again after a rebuild resets the
        // flag.
        if (!_AreDescendantRegionsInitialized)
        {
          foreach (var item in Items)
          {
            item.OnInitialization(Region, progressObserver);
          }

          _AreDescendantRegionsInitialized = true;
        }

        return Items.Select(item => (Region)item.Region).ToList();
      }, () => _Parent.SelectedItem == this,
      () =>
      {
        _Parent.SelectedItem = this;
        return Task.CompletedTask;
      });
    Region.PropertyChanged += OnRegionPropertyChanged;
    return true;
  }

  /// <summary>
  /// notifies the about to be close asynchronous.
  /// </summary>
  /// <returns>Observable Task that wraps the returning value.</returns>
  public Task<bool> OnClosingAsync()
  {
    return Task.FromResult(true);
  }

  /// <summary>
  ///   Initializes the items.
  /// </summary>
  /// <returns>list of software items, one per major version</returns>
  [ExcludeFromCodeCoverage]
  protected override IReadOnlyList<IAvailableSoftwareUiContract> InitItems()
  {
    // New items have no regions yet, so the region callback must initialize them again on its next
    // call.
    _AreDescendantRegionsInitialized = false;
    // Taken once and cleared at once, so each set of old items is reused by a single rebuild only.
    var oldItems = _OldItems;
    _OldItems = [];
    // One item per SortingMajorVersion, built from the highest Version in that group; e.g.
    // releases 2.1, 2.3 and 3.0 with majors 2 and 3 give two items, for 2.3 and 3.0, ordered 3.0
    // first.
    var items = _SoftwareBundle.GroupBy(s => s.SortingMajorVersion)
      .Select(group => group.MaxBy(s => s.Version))
      .Select(s =>
      {
        // Reuses the view model from before the reset when its Version matches, so an unchanged
        // release keeps its instance and state; only new versions get a fresh view model.
        var item = oldItems.FirstOrDefault(old => old.Version.Equals(s.Version));
        return item ?? CreateItemViewModel(s);
      }).OrderByDescending(vm => vm.GetSortingMajorVersionAsVersion()).ToArray();
    // When the selected release is no longer listed, selection moves to the item with the same
    // DisplayMajorVersion, or to null if that major version is gone.
    if (SelectedItem is not null
        && !items.Any(item => item.Version.Equals(SelectedItem.Version)))
    {
      SelectedItem = items.FirstOrDefault(item => item.DisplayMajorVersion.Equals(SelectedItem.DisplayMajorVersion, StringComparison.InvariantCulture));
    }

    // Falls back to the highest sorting major version; stays null only when the bundle is empty.
    SelectedItem ??= items.MaxBy(vm => vm.GetSortingMajorVersionAsVersion());

    return items;
  }

  /// <summary>
  ///   Resets the items.
  /// </summary>
  [ExcludeFromCodeCoverage]
  protected override void ResetItems()
  {
    // Must run before base.ResetItems so the current items can be reused by InitItems.
    _OldItems = Items?.ToArray() ?? [];
    // Items are rebuilt only on their next read, which may come after the region callback has
    // tested the flag, so it is cleared here as well.
    _AreDescendantRegionsInitialized = false;
    base.ResetItems();
    OnPropertyChanged(nameof(HasSecurityUpdatesInOtherMajorVersions));
  }

  protected override object LocalizeHeader(object header)
  {
    // The header always shows the newest release's display name in the current culture; MaxBy
    // returns null on an empty bundle, so this needs at least one release.
    return _SoftwareBundle.MaxBy(s => s.Version).OneLineDisplayName[_SettingsService.Culture];
  }
  #region event handling
  /// <summary>
  ///   Handles the property changed event of the settings service object.
  /// </summary>
  /// <param name="sender">The source of the event.</param>
  /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
  private void OnSettingsServicePropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    if (e.PropertyName is "Culture")
    {
      OnPropertyChanged(nameof(Header));
    }
  }
  #endregion


  #region private methods

  /// <summary>
  ///   Creates the item view model.
  /// </summary>
  /// <param name="softwareBundle">The software bundle.</param>
  /// <returns>The item view model.</returns>
  [ExcludeFromCodeCoverage]
  private IAvailableSoftwareUiContract CreateItemViewModel(ISoftware softwareBundle)
  {
    return _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IAvailableSoftwareUiContract>()
      .AddLazyParameter(softwareBundle)
      .AddLazyParameter(this).LazyInitialize();
  }


  /// <summary>
  /// Badge properties derive from Region.BadgeCount, so both are raised whenever the count changes.
  /// </summary>
  private void OnRegionPropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    if (e.PropertyName is nameof(Region.BadgeCount))
    {
      OnPropertyChanged(nameof(BadgeVisibility));
      OnPropertyChanged(nameof(BadgeText));
    }
  }
  #endregion

  #region properties

  /// <summary>
  ///   Gets the name of the region.
  /// </summary>
  /// <value>The name of the region.</value>
  public string RegionName { get; private set; }

  /// <summary>
  ///   Gets the name.
  /// </summary>
  /// <value>The name.</value>
  public string Name { get; private set; }

  /// <summary>
  ///   Gets the visibility.
  /// </summary>
  /// <value>The visibility.</value>
  public Visibility BadgeVisibility => Region.BadgeCount > 0 ? Visibility.Visible : Visibility.Collapsed;

  /// <summary>
  ///   Gets the text.
  /// </summary>
  /// <value>The text.</value>
  public string BadgeText => string.Empty;

  /// <summary>
  ///   Gets a value indicating whether this instance has security updates in other major versions.
  /// </summary>
  /// <value>
  ///   <see langword="true" /> if this instance has security updates in other major versions; otherwise,
  ///   <see langword="false" />.
  /// </value>
  public bool HasSecurityUpdatesInOtherMajorVersions
  {
    get
    {
      // No flag unless something in the bundle is installed and there are items to compare.
      if (_SoftwareBundle is not { } || !_SoftwareBundle.Any(s => s.IsInstalled) || Items is not { Count: > 0 })
      {
        return false;
      }

      // Compares by Version.Major of the items, not by SortingMajorVersion; without a selection,
      // the highest major counts as selected.
      var selectedMajor = SelectedItem?.Version.Major ?? Items.Max(i => i.Version.Major);
      return Items.Any(i => i.Version.Major != selectedMajor && i.IsSecurityUpdateAvailable);
    }
  }

  /// <summary>
  ///   Gets the selected item.
  /// </summary>
  /// <value>The selected item.</value>
  public IAvailableSoftwareUiContract SelectedItem
  {
    get => _SelectedItem;
    set
    {
      // The flag depends on the selection, so it is raised only on a real change.
      if (SetProperty(ref _SelectedItem, value))
      {
        OnPropertyChanged(nameof(HasSecurityUpdatesInOtherMajorVersions));
      }
    }
  }

  /// <summary>
  ///   Gets the region.
  /// </summary>
  /// <value>The region.</value>
  public IRegion Region { get; private set; }

  /// <inheritdoc />
  ISoftwareItemUiContract ISoftwareBundleItemUiContract.SelectedItem
  {
    get => SelectedItem;
    // A value that is not an IAvailableSoftwareUiContract clears the selection.
    set => SelectedItem = value as IAvailableSoftwareUiContract;
  }

  /// <inheritdoc />
  IReadOnlyList<ISoftwareItemUiContract> ISoftwareBundleItemUiContract.Items => Items;

  /// <inheritdoc />
  string ISoftwareBundleItemUiContract.Header => Header as string;

  #endregion
}
