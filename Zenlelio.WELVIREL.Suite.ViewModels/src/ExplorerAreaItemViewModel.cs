/*
 * Base for explorer-area items that each own a Region tied to the item's selection state and badge
 * count. OnInitialization builds that Region under a given ancestor and listens to it. A
 * BadgeCount change on the Region makes the item raise change notices for its badge properties, so
 * bindings re-read them.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;

using Zenlelio.WELVIREL.Suite.Resources;

using Zenlelio.WELVIREL.UI.Windows.Extensions;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.ViewModels.Helpers;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

internal abstract class ExplorerAreaItemViewModel : HeaderedViewModel, IExplorerAreaItem
{
    #region Methods

    protected ExplorerAreaItemViewModel(object header, string regionName, Enum icon = null, string toolTip = null)
        : base(header, icon, toolTip)
    {
        RegionName = regionName;
    }

    public virtual bool OnInitialization(IRegion ancestorRegion, Action<string>? progressObserver = null)
    {
        if (ancestorRegion == null)
        {
            throw new ArgumentNullException(nameof(ancestorRegion));
        }

        // Initialization can run more than once, so the old Region is unhooked first and its badge
        // changes stop reaching this item.
        if (Region != null)
        {
            Region.PropertyChanged -= OnRegionPropertyChanged;
        }

        // The ancestor is cast to Region inside the lambda, so an IRegion of another type fails
        // only when that lambda runs. Selecting through the Region sets IsSelected and completes
        // at once.
        Region = new Region(RegionName, () => (Region)ancestorRegion, Array.Empty<Region>, () => IsSelected, () => { IsSelected = true; return Task.CompletedTask; }, GetBadgeCount);

        Region.PropertyChanged += OnRegionPropertyChanged;

        return true;
    }

    public virtual Task<bool> OnClosingAsync() => Task.FromResult(true);

    protected virtual void OnRegionPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Region.BadgeCount))
        {
            OnPropertyChanged(nameof(BadgeVisibility));
            OnPropertyChanged(nameof(BadgeText));
        }
    }

    /// <summary>
    /// Supplies the count handed to the Region at initialization and returns 0 unless overridden.
    /// </summary>
    protected virtual int GetBadgeCount() => 0;

    #endregion

    #region Properties

    private bool _IsSelected;
    public bool IsSelected
    {
        get => _IsSelected;
        set => SetProperty(ref _IsSelected, value);
    }

    public IRegion Region { get; protected set; }

    [ExcludeFromCodeCoverage]
    public string RegionName { get; }

    #endregion

    #region UI-Properties

    public string BadgeText => string.Empty;

    /// <summary>
    /// For example, a BadgeCount of 3 gives Visible and 0 gives Collapsed; Region must be
    /// initialized before this is read.
    /// </summary>
    public System.Windows.Visibility BadgeVisibility => Region.BadgeCount > 0 ? Visibility.Visible : Visibility.Collapsed;

    #endregion
}
