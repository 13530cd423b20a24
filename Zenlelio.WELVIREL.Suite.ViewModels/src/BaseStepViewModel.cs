/*
 * Base view model for a navigation step. It wraps a header and icon, builds a navigation region
 * when initialized under an ancestor region, and tracks whether the step is selected. Selecting
 * the step, through the IsSelected setter or by activating the region, stores the region path as
 * the last visited step in the settings service and records the selection time. The click command
 * uses that time to reset the view when the selected item is clicked again after a minimum
 * interval. Header, tooltip and subheader are localized each time they are read, and a weak
 * listener on the settings culture raises change notifications so bindings read them again.
 * Subclasses can override badge count, view reset and initialization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    internal abstract class BaseStepViewModel : HeaderedViewModel, IStep
    {
        #region Class variables

        /// <summary>
        /// Minimum gap between selection and a repeat click that resets the view. It is compared
        /// with differences of Stopwatch.GetTimestamp values, so it counts Stopwatch ticks, and the
        /// time it spans depends on Stopwatch.Frequency.
        /// </summary>
        internal const long SELECTION_DELTA = 3000000;
        /// <summary>
        /// Stopwatch timestamp of the last selection or of the last accepted repeat click. The
        /// value 0 means not selected, and then OnSelectedItemClickedAgain does nothing.
        /// </summary>
        long _SelectionTimestamp = 0;
        readonly StepGroup _StepGroup;
        readonly ISettingsServiceContract _SettingsService;
        bool _IsHidden;
        bool _IsSelected;
        IMainAreaItem _MainAreaContent;
        object _SubHeader;
        /// <summary>
        /// Static cache shared by all steps, with one entry per StepGroup. Every step of the same
        /// group therefore returns the same GroupId instance. GetGroupId fills it on first use.
        /// </summary>
        static readonly Dictionary<StepGroup, Resources.OrderedLocalizationData> _StepData = new Dictionary<StepGroup, OrderedLocalizationData>();

        readonly IUIWeakPropertyEventListener _SettingsServiceCulturePropertyChangedListener;
        readonly ILogger<BaseStepViewModel> _Logger;
        readonly ITelemetryLogger _TelemetryLogger;
        bool _IsMainAreaVerticallyScrollable;

        #endregion

        #region Constructors

        protected BaseStepViewModel(object header, string regionName, Enum icon, StepGroup? stepGroup, ISettingsServiceContract settingsService, IUIWeakEventListenerService weakEventListenerService, ILoggerFactory loggerFactory, ITelemetryLoggerFactory telemetryLoggerFactory)
            : base(header, icon)
        {
            RegionName = regionName;
            // A null group becomes the enum's default (zero) value, so every step still has a
            // group.
            _StepGroup = stepGroup.GetValueOrDefault();
            _SettingsService = settingsService;
            _Logger = new Logger<BaseStepViewModel>(loggerFactory);
            _TelemetryLogger = new TelemetryLogger<BaseStepViewModel>(telemetryLoggerFactory);

            // Header, description and tooltip are localized again when the culture changes.
            _SettingsServiceCulturePropertyChangedListener = weakEventListenerService.CreateWeakPropertyEventListener();
            // The listener is registered for the Culture property only, but the handler still
            // checks the property name before acting.
            _SettingsServiceCulturePropertyChangedListener.PropertyChanged += OnSettingsServiceCulturePropertyChanged;
            _SettingsServiceCulturePropertyChangedListener.Register(settingsService, nameof(ISettingsServiceContract.Culture));

            // A click on the step's navigation item runs OnSelectedItemClickedAgain, which acts
            // only while the step is selected.
            Command = new DelegateCommand(OnSelectedItemClickedAgain);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds this step's region under the given ancestor and returns true. It can be called
        /// again, and each call replaces the region.
        /// </summary>
        public virtual bool OnInitialization(IRegion ancestorRegion, Action<string> progressObserver = null)
        {
            if (ancestorRegion == null)
            {
                throw new ArgumentNullException(nameof(ancestorRegion));
            }

            // Unhooks the old region before replacing it, so badge changes on a previous region no
            // longer raise notifications here and the handler is not attached twice.
            if (Region != null)
            {
                Region.PropertyChanged -= OnRegionPropertyChanged;
            }

            // The region reads selection, activation and badge count through delegates, so it sees
            // current values. The parent is null when the ancestor is not a Helpers.Region, and
            // the step has no child regions.
            Region = new ViewModels.Helpers.Region(RegionName,
                // the parent region
                () => ancestorRegion as Helpers.Region,
                // the childs on bound region
                () => Array.Empty<Helpers.Region>(),
                // the region is selected
                () => IsSelected,
                // the region is activated / selected
                () =>
                {
                    _Logger.LogDebug("Activated region {region}. Setting IsSelected to true", RegionName);
                    // Goes through the setter, so activation also saves the last visited path and
                    // starts the selection timestamp.
                    IsSelected = true;
                    return Task.CompletedTask;
                },
                () => GetBadgeCount()
                );
            Region.PropertyChanged += OnRegionPropertyChanged;
            return true;
        }

        [ExcludeFromCodeCoverage]
        public virtual Task<bool> OnClosingAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Runs after each actual change of IsSelected. Example: selecting a step whose region
        /// exists writes its path to LastVisitedRegionPath and stores the current timestamp.
        /// Deselecting sets the timestamp to 0 and leaves the saved path unchanged.
        /// </summary>
        public virtual void OnIsSelectedChanged()
        {
            _Logger.LogDebug("Step change for region {region}: {selected}", RegionName, IsSelected);
            // Before OnInitialization there is no region, so nothing is saved.
            if (IsSelected && Region != null)
            {
                string path = Region.GetPath();
                _Logger.LogDebug("Saving last visited step {step}", path);
                _SettingsService.LastVisitedRegionPath = path;
            }
            _SelectionTimestamp = IsSelected ? Stopwatch.GetTimestamp() : 0;
        }

        public virtual IStep GetSelectedStep()
        {
            // A plain step returns itself when selected and null otherwise.
            return IsSelected ? this : null;
        }

        public virtual void ResetView()
        {
            // do nothing here
        }

        protected void UpdateRegionName(string regionName)
        {
            // A blank name is replaced by a new GUID string so the step still has a name of its
            // own. This branch does not save the path again.
            if (string.IsNullOrWhiteSpace(regionName))
            {
                RegionName = Guid.NewGuid().ToString();
            }
            else
            {
                RegionName = regionName;
                // invoke this method again, to re-validate saved last visited step path
                if (IsSelected)
                {
                    OnIsSelectedChanged();
                }
            }
        }

        protected virtual void OnRegionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only BadgeCount changes matter here. They raise BadgeVisibility and BadgeText again,
            // because both are computed from the region.
            if (e.PropertyName == nameof(IRegion.BadgeCount))
            {
                OnPropertyChanged(nameof(this.BadgeVisibility));
                OnPropertyChanged(nameof(this.BadgeText));
            }
        }

        /// <summary>
        /// Read through the region's badge delegate; the base step reports no badges.
        /// </summary>
        protected virtual int GetBadgeCount()
        {
            return 0;
        }

        /// <summary>
        /// Example: selected at timestamp T. A click at T + 1000000 is ignored. A click at T +
        /// 3500000 resets the view and moves the stored timestamp to T + 3500000, so the next
        /// accepted click must again come more than SELECTION_DELTA ticks later.
        /// </summary>
        void OnSelectedItemClickedAgain()
        {
            if (_SelectionTimestamp > 0)
            {
                long timestamp = Stopwatch.GetTimestamp();
                if (timestamp - _SelectionTimestamp > SELECTION_DELTA)
                {
                    ResetView();
                    _Logger.LogDebug("Selected menu bar item {menuBarItem} was clicked again", Header);
                    _TelemetryLogger.LogInformation(TelemetryEventIds.MenuBarSelectedItemClick, "Selected item {menuBarItem} was clicked again", Header);
                    _SelectionTimestamp = timestamp;
                }
            }
        }

        #endregion

        #region Localization

        /// <summary>
        /// Keys and localization data are resolved on every read, without an explicit culture. Any
        /// other object, such as a plain string, is returned unchanged.
        /// </summary>
        protected override object LocalizeTooltip(object tooltip)
        {
            return tooltip switch
            {
                LocalizationKey key => key.Localize(),
                ILocalizationData data => data.Localize(),
                _ => tooltip
            };
        }

        /// <summary>
        /// Unlike tooltip and subheader, the header passes the settings service's CultureInfo
        /// explicitly to Localize.
        /// </summary>
        protected override object LocalizeHeader(object header)
        {
            return header switch
            {
                LocalizationKey key => key.Localize(_SettingsService.CultureInfo),
                ILocalizationData data => data.Localize(_SettingsService.CultureInfo),
                _ => header
            };
        }

        protected virtual object LocalizeSubHeader(object header)
        {
            return header switch
            {
                LocalizationKey key => key.Localize(),
                ILocalizationData data => data.Localize(),
                _ => header
            };
        }

        void OnSettingsServiceCulturePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The name check keeps changes to other settings from raising these three properties.
            if (e.PropertyName == nameof(ISettingsServiceContract.Culture))
            {
                OnPropertyChanged(nameof(BaseStepViewModel.Description));
                OnPropertyChanged(nameof(BaseStepViewModel.Header));
                OnPropertyChanged(nameof(BaseStepViewModel.ToolTip));
            }
        }

        /// <summary>
        /// Returns the cached entry for this step's group. For First, Second and Third it creates
        /// the entry on first use, with the group's integer value as its order, and caches it. Any
        /// other group, including System, yields null and is not cached.
        /// </summary>
        OrderedLocalizationData GetGroupId()
        {
            if (_StepData.TryGetValue(_StepGroup, out OrderedLocalizationData value))
            {
                return value;
            }
            switch (_StepGroup)
            {
                case StepGroup.First:
                    value = new OrderedLocalizationData((int)_StepGroup, LocalizationKey.k_812_MachineSetup);
                    _StepData.Add(_StepGroup, value);
                    return value;

                case StepGroup.Second:
                    value = new OrderedLocalizationData((int)_StepGroup, LocalizationKey.k_811_ExecuteMeasurement);
                    _StepData.Add(_StepGroup, value);
                    return value;

                case StepGroup.Third:
                    value = new OrderedLocalizationData((int)_StepGroup, LocalizationKey.k_813_EvaluateMeasurementResults);
                    _StepData.Add(_StepGroup, value);
                    return value;

                default:
                    return null;
            }
        }

        #endregion

        #region Properties

        [ExcludeFromCodeCoverage]
        public IRegion Region { get; protected set; }

        [ExcludeFromCodeCoverage]
        public string RegionName { get; private set; }

        [ExcludeFromCodeCoverage]
        public int Index { get; protected set; }

        [ExcludeFromCodeCoverage]
        public IMainAreaItem MainAreaContent
        {
            get => _MainAreaContent;
            protected set => SetProperty(ref _MainAreaContent, value);
        }

        [ExcludeFromCodeCoverage]
        public bool IsMainAreaVerticallyScrollable
        {
            get => _IsMainAreaVerticallyScrollable;
            protected set => SetProperty(ref _IsMainAreaVerticallyScrollable, value);
        }

        [ExcludeFromCodeCoverage]
        public bool IsHidden
        {
            get => _IsHidden;
            set => SetProperty(ref _IsHidden, value);
        }

        [ExcludeFromCodeCoverage]
        public bool IsSelected
        {
            get => _IsSelected;
            set
            {
                // OnIsSelectedChanged runs only when SetProperty reports a change, so setting the
                // same value again neither saves the path again nor resets the timestamp.
                if (SetProperty(ref _IsSelected, value))
                {
                    OnIsSelectedChanged();
                }
            }
        }

        [ExcludeFromCodeCoverage]
        public ICommand Command { get; protected set; }
        [ExcludeFromCodeCoverage]
        public object CommandParameter { get; }
        [ExcludeFromCodeCoverage]
        public IEnumerable<IUIToolBarItem> ToolBarItems { get; protected set; }

        [ExcludeFromCodeCoverage]
        public string Description { get; set; }

        public virtual string BadgeText => string.Empty;
        /// <summary>
        /// Without a region the lifted comparison null &gt; 0 is false, so the badge stays
        /// collapsed.
        /// </summary>
        public Visibility BadgeVisibility => Region?.BadgeCount > 0 ? Visibility.Visible : Visibility.Collapsed;

        [ExcludeFromCodeCoverage]
        object IUIContentItem.Content { get; }

        public StepGroup StepGroup => _StepGroup;

        public object SubHeader
        {
            // The raw value is stored and localized on each read, so a key set here follows later
            // culture changes whenever it is read again.
            get => LocalizeSubHeader(_SubHeader);
            protected set => SetProperty(ref _SubHeader, value);
        }

        [ExcludeFromCodeCoverage]
        public object GroupId => GetGroupId();

        /// <summary>
        /// Steps of the System group are shown as backstage items.
        /// </summary>
        [ExcludeFromCodeCoverage]
        bool IUINavigationBarItem.IsBackstage => _StepGroup == StepGroup.System;

        /// <summary>
        /// A step is selected when chosen in the navigation bar; steps that only act through their
        /// command (ExternalLinkBaseStepViewModel) are not.
        /// </summary>
        [ExcludeFromCodeCoverage]
        bool IUINavigationBarItem.IsSelectable { get; } = true;

        #endregion
    }
}
