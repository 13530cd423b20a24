/*
 * Shows one favorite, which is either a product solution or a solution configuration, as a step in
 * the favorites group. The container builds the instance, and then LazyInitialize must be called
 * with the favorite. Until then Id, header, tooltip and subheader are all empty strings and
 * SolutionItem is null. Initialization does three things: it builds a content view model and a
 * toolbar start button that match the favorite's type, it attaches weak listeners to the
 * installation service's ActiveInstallation and, for a configuration, to its DisplayName and
 * SolutionId, and it computes IsEnabled. Equality, hashing and the == operators all compare Id,
 * which is the favorite's FavoriteId.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

#nullable disable

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    // The non-shared creation policy makes the composition container create a new instance for
    // each request, so every favorite gets its own step view model and its own listeners.
    [ViewModelExport(typeof(IFavoriteStepUiContract))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
#pragma warning disable CA1812
    internal sealed class FavoriteStepViewModel : StepViewModel<IFavoriteStepUiContract>, IFavoriteStepUiContract, IEquatable<IFavoriteStepUiContract>, ILazyInitialization<ValueTuple<IFavorite>>
#pragma warning restore CA1812
    {
        /// <summary>
        /// _Favorite
        /// </summary>
        private IFavorite _Favorite;

        /// <summary>
        /// _IsSoftwareInstallationServiceEventListenerRegistered
        /// </summary>
        private bool _IsSoftwareInstallationServiceEventListenerRegistered;

        /// <summary>
        /// _SettingsService
        /// </summary>
        private readonly ISettingsServiceContract _SettingsService;

        /// <summary>
        /// _SimpleComponentModelService
        /// </summary>
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

        /// <summary>
        /// _MainThreadService
        /// </summary>
        private readonly IMainThreadServiceContract _MainThreadService;

        /// <summary>
        /// _StartItem
        /// </summary>
        private ToolbarStartButtonItemViewModel _StartItem;

        /// <summary>
        /// _WeakEventListenerService
        /// </summary>
        private readonly IUIWeakEventListenerService _WeakEventListenerService;

        /// <summary>
        /// _SoftwareInstallationServiceEventListener
        /// </summary>
        private readonly IUIWeakPropertyEventListener _SoftwareInstallationServiceEventListener;

        /// <summary>
        /// _SoftwareInstallationService
        /// </summary>
        private readonly ISoftwareInstallationServiceContract _SoftwareInstallationService;

        /// <summary>
        /// _Logger
        /// </summary>
        private readonly ILogger<FavoriteStepViewModel> _Logger;

        /// <summary>
        /// _ConfigurationPropertyListener
        /// </summary>
        private IUIWeakPropertyEventListeners _ConfigurationPropertyListener;

        /// <summary>
        /// Initializes a new instance of the <see cref="FavoriteStepViewModel"/> class
        /// </summary>
        /// <param name="settingsService">An instance of <see cref="ISettingsServiceContract"/></param>
        /// <param name="loggerFactory">An instance of <see cref="ILoggerFactory"/></param>
        /// <param name="weakEventListenerService">An instance of <see cref="IUIWeakEventListenerService"/></param>
        /// <param name="simpleComponentModelService">An instance of <see cref="ISimpleComponentModelServiceContract"/></param>
        /// <param name="mainThreadService">An instance of <see cref="IMainThreadServiceContract"/></param>
        /// <param name="telemetryLoggerFactory">An instance of <see cref="ITelemetryLoggerFactory"/></param>
        [ImportingConstructor]
        public FavoriteStepViewModel([Import] ISettingsServiceContract settingsService,
            [Import] ILoggerFactory loggerFactory,
            [Import] IUIWeakEventListenerService weakEventListenerService,
            [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
            [Import] IMainThreadServiceContract mainThreadService,
            [Import] ITelemetryLoggerFactory telemetryLoggerFactory,
            [Import] ISoftwareInstallationServiceContract softwareInstallationService)
            : base(string.Empty,
                string.Empty,
                null,
                StepGroup.Favorites,
                settingsService,
                weakEventListenerService,
                loggerFactory,
                telemetryLoggerFactory)
        {
            _SettingsService = settingsService;
            _SimpleComponentModelService = simpleComponentModelService;
            _MainThreadService = mainThreadService;

            _WeakEventListenerService = weakEventListenerService;

            _SoftwareInstallationService = softwareInstallationService;

            // The listener is created here but is only bound to the installation service on the
            // first LazyInitialize, because before that there is no favorite to compare against.
            _SoftwareInstallationServiceEventListener =
                _WeakEventListenerService.CreateWeakPropertyEventListener();

            // The handler is attached before any Register call, so no ActiveInstallation change
            // can be missed once registration happens.
            _SoftwareInstallationServiceEventListener.PropertyChanged += OnSoftwareInstallationServiceEventListenerPropertyChanged;

            _Logger = new Logger<FavoriteStepViewModel>(loggerFactory);

            _Logger.LogTrace("ViewModel is created");
        }

        /// <inheritdoc/>
        public void LazyInitialize(ValueTuple<IFavorite> parameters)
        {
            // Repeated calls are ignored once initialization has completed, so a favorite passed
            // in a later call is dropped and the first one stays for the life of the instance.
            if (IsInitialized)
            {
                return;
            }

            // The exception names "parameters" because the favorite is only an element of the
            // tuple argument.
            _Favorite = parameters.Item1 ?? throw new ArgumentNullException(nameof(parameters), "Item1 is null");

            // Registering here, before UpdateSolutionItem, means that later ActiveInstallation
            // changes re-run SetIsEnabled. The first value is read directly at the end of
            // UpdateSolutionItem.
            RegisterSoftwareInstallationServiceEventListener();

            Icon = _Favorite.FavoriteIcon;

            Index = _Favorite.FavoriteIndex;

            // This must run before the next line because _StartItem is assigned inside
            // UpdateSolutionItem; otherwise ToolBarItems would hold null.
            UpdateSolutionItem();

            ToolBarItems = [_StartItem];

            if (_Favorite.FavoriteId != null)
            {
                // Dots become hyphens, so a FavoriteId of "a.b.c" gives the region name "a-b-c". A
                // null FavoriteId skips this step and leaves the region name unchanged.
                UpdateRegionName(_Favorite.FavoriteId.Replace(".", "-", StringComparison.InvariantCulture));
            }

            // The flag is set last, so if UpdateSolutionItem throws for an unsupported or
            // mismatched type, a later call runs again. The registration flag keeps that rerun
            // from subscribing twice.
            IsInitialized = true;

            _Logger.LogTrace("ViewModel is lazy initialized");
        }

        /// <inheritdoc/>
        public override void ResetView()
        {
            // Only the two content contracts forward the reset. Any other SolutionItem, including
            // null before initialization, leaves the call with no effect.
            switch (SolutionItem)
            {
                case IContentConfigurationItemUiContract contentConfigurationItemUiContract:
                    contentConfigurationItemUiContract.ResetView();
                    break;

                case IContentSolutionUiContract contentSolutionUiContract:
                    contentSolutionUiContract.ResetView();
                    break;
            }
        }

        /// <inheritdoc/>
        public bool Equals(IFavoriteStepUiContract other)
        {
            if (other == null)
            {
                return false;
            }

            // The method returns true for the same reference, and otherwise compares the Id
            // strings with the ordinal equality of string.
            return ReferenceEquals(this, other) || Equals(Id, other.Id);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // Any object that does not implement IFavoriteStepUiContract becomes null through the
            // as cast and therefore compares as not equal.
            return Equals(obj as IFavoriteStepUiContract);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Hashing uses the same Id that Equals compares, so equal instances always produce
            // equal hash codes. Id is never null because it falls back to string.Empty.
            return Id.GetHashCode();
        }

        public static bool operator ==(FavoriteStepViewModel left, FavoriteStepViewModel right)
        {
            // This calls the static object.Equals. Two nulls are equal, exactly one null is not
            // equal, and otherwise the Equals(object) override decides.
            return Equals(left, right);
        }

        public static bool operator !=(FavoriteStepViewModel left, FavoriteStepViewModel right)
        {
            return !Equals(left, right);
        }

        /// <inheritdoc/>
        public string Id => _Favorite?.FavoriteId ?? string.Empty;

        /// <inheritdoc/>
        public ISolutionUiContract SolutionItem { get; private set; }

        /// <inheritdoc/>
        protected override object LocalizeHeader(object header)
        {
            if (_Favorite == null)
            {
                return string.Empty;
            }

            // For a product the header is the one-line display name looked up with the current
            // culture. For a configuration it is the configuration's DisplayName.
            return InvokeSolutionOrConfigurationAction(_Favorite,
                solution => solution.OneLineDisplayName[_SettingsService.Culture],
                solutionConfiguration => solutionConfiguration.DisplayName);
        }

        /// <inheritdoc/>
        protected override object LocalizeTooltip(object tooltip)
        {

            if (_Favorite == null)
            {
                return string.Empty;
            }

            // The tooltip joins the name and the major version with one space, so a name of "Foo"
            // and a major version of "3" give "Foo 3".
            return InvokeSolutionOrConfigurationAction(_Favorite,
                solution => solution.OneLineDisplayName[_SettingsService.Culture] + " " + solution.Software.DisplayMajorVersion,
                solutionConfiguration => solutionConfiguration.DisplayName + " " + solutionConfiguration.Software.DisplayMajorVersion);
        }

        /// <inheritdoc/>
        protected override object LocalizeSubHeader(object header)
        {
            if (_Favorite == null)
            {
                return string.Empty;
            }

            return InvokeSolutionOrConfigurationAction(_Favorite,
                solution => solution.Software.DisplayMajorVersion,
                solutionConfiguration => solutionConfiguration.Software.DisplayMajorVersion);
        }

        /// <summary>
        /// InvokeSolutionOrConfigurationAction
        /// </summary>
        /// <typeparam name="TResult">The type to return</typeparam>
        /// <param name="favorite">An instance of <see cref="IFavorite"/></param>
        /// <param name="solutionFunc">The function to handle <see cref="ISolution"/></param>
        /// <param name="solutionConfigurationFunc">The function to handle <see cref="ISolutionConfiguration"/></param>
        /// <returns>Then executed result of solutionFunc or solutionConfigurationFunc</returns>
        private TResult InvokeSolutionOrConfigurationAction<TResult>(IFavorite favorite, Func<ISolution, TResult> solutionFunc, Func<ISolutionConfiguration, TResult> solutionConfigurationFunc)
        {
            // FavoriteType decides which interface the favorite must also implement. A mismatch
            // throws a plain Exception, and any other FavoriteType throws NotSupportedException.
            // Header, tooltip, subheader and SetIsEnabled all go through here, so an invalid
            // favorite fails in each of them.
            ArgumentNullException.ThrowIfNull(favorite);
            ArgumentNullException.ThrowIfNull(solutionFunc);
            ArgumentNullException.ThrowIfNull(solutionConfigurationFunc);

            switch (favorite.FavoriteType)
            {
                case FavoriteType.Product:
                    if (favorite is not ISolution solution)
                    {
                        throw new Exception("Favorite with Product type must be ISolution");
                    }

                    return solutionFunc.Invoke(solution);

                case FavoriteType.Configuration:
                    if (favorite is not ISolutionConfiguration solutionConfiguration)
                    {
                        throw new Exception("Favorite with Configuration type must be ISolutionConfiguration");
                    }

                    return solutionConfigurationFunc.Invoke(solutionConfiguration);

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// OnSoftwareInstallationServiceEventListenerPropertyChanged
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event args</param>
        private void OnSoftwareInstallationServiceEventListenerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ActiveInstallation changes, matched by ordinal comparison, are handled; every
            // other property name is ignored.
            if (!string.Equals(e.PropertyName, nameof(ISoftwareInstallationServiceContract.ActiveInstallation), StringComparison.Ordinal))
            {
                return;
            }

            if (_Favorite == null)
            {
                return;
            }

            SetIsEnabled();
        }

        /// <summary>
        /// UpdateSolutionItem
        /// </summary>
        private void UpdateSolutionItem()
        {
            // This needs _Favorite to be set, so it must only be called from LazyInitialize after
            // the assignment.
            _Logger.LogDebug("Update solution item for favorite '{favorite}'", _Favorite.FavoriteId);

            IStartButtonUiContract startItemUiContract;

            switch (_Favorite.FavoriteType)
            {
                case FavoriteType.Configuration:
                    {
                        if (_Favorite is not ISolutionConfiguration solutionConfiguration)
                        {
                            throw new Exception("Favorite with Configuration type must be ISolutionConfiguration");
                        }

                        // The configuration listener is created once and reused. UnregisterAll on
                        // the next line drops earlier registrations, so a repeated call does not
                        // stack subscriptions on old configurations.
                        if (_ConfigurationPropertyListener == null)
                        {
                            _ConfigurationPropertyListener = _WeakEventListenerService.CreateWeakPropertyEventListeners();

                            _ConfigurationPropertyListener.PropertyChanged += OnConfigurationPropertyChanged;
                        }

                        _ConfigurationPropertyListener.UnregisterAll();

                        _ConfigurationPropertyListener.Register(new[] { solutionConfiguration },
                            nameof(ISolutionConfiguration.DisplayName),
                            nameof(ISolutionConfiguration.SolutionId));

                        // The configuration becomes a content item view model, and the same object
                        // is also handed to the start button built below.
                        SolutionItem = _SimpleComponentModelService
                            .GetContractedViewModelLazyInitialize<IContentConfigurationItemUiContract>()
                            .AddLazyParameter(solutionConfiguration)
                            .AddLazyParameter(true)
                            .LazyInitialize();

                        startItemUiContract = _SimpleComponentModelService
                            .GetContractedViewModelLazyInitialize<IStartConfigurationButtonUiContract>()
                            .AddLazyParameter(solutionConfiguration)
                            .AddLazyParameter(false)
                            .LazyInitialize();
                        break;
                    }

                case FavoriteType.Product:
                    {
                        if (_Favorite is not ISolution solution)
                        {
                            throw new Exception("Favorite with Product type must be ISolution");
                        }

                        // A product goes through the same steps with the solution contracts. Its
                        // start button receives true as its second parameter, while the
                        // configuration button receives false.
                        SolutionItem = _SimpleComponentModelService
                            .GetContractedViewModelLazyInitialize<IContentSolutionUiContract>()
                            .AddLazyParameter(solution)
                            .AddLazyParameter(true)
                            .LazyInitialize();

                        startItemUiContract = _SimpleComponentModelService
                            .GetContractedViewModelLazyInitialize<IStartSolutionButtonUiContract>()
                            .AddLazyParameter(solution)
                            .AddLazyParameter(true)
                            .LazyInitialize();
                        break;
                    }

                default:
                    throw new NotSupportedException();
            }

            // The start button contract is wrapped in a toolbar item so that it can be placed in
            // ToolBarItems.
            _StartItem = new ToolbarStartButtonItemViewModel(startItemUiContract,
                _MainThreadService,
                _WeakEventListenerService,
                _SettingsService);

            // These notifications make bindings read the header and tooltip again through the
            // Localize overrides, which return real text only now that the favorite is known.
            OnPropertyChanged(nameof(Header));
            OnPropertyChanged(nameof(ToolTip));

            SetIsEnabled();
        }

        /// <summary>
        /// SetIsEnabled
        /// </summary>
        private void SetIsEnabled()
        {
            // Without a favorite there is nothing to compare, so the step stays enabled.
            if (_Favorite == null)
            {
                IsEnabled = true;
                return;
            }

            var activeInstallation = _SoftwareInstallationService.ActiveInstallation;

            // The null-conditional check sends a missing active installation, or one of any type
            // other than Mlb, to the enabled path at the end.
            if (activeInstallation?.SoftwareIndexType == SoftwareType.Mlb)
            {
                // The name and version are read again from the service property rather than from
                // the local variable, so they reflect its value at the time of this read.
                var activeAutomationSoftwareName = _SoftwareInstallationService.ActiveInstallation.SoftwareName;
                var activeAutomationSoftwareVersion = _SoftwareInstallationService.ActiveInstallation.InstalledFullVersion;

                var favoriteAutomationSoftwareName =
                    InvokeSolutionOrConfigurationAction(_Favorite,
                        solution => solution.Software.Name,
                        solutionConfiguration => solutionConfiguration.Software.Name);

                var favoriteAutomationSoftwareVersion =
                    InvokeSolutionOrConfigurationAction(_Favorite,
                        solution => solution.Software.Version.ToString(),
                        solutionConfiguration => solutionConfiguration.Software.Version.ToString());

                // The step is disabled only when both values match. The name is compared
                // case-sensitively and the version case-insensitively. For example, an active
                // installation of N version 1.0 disables a favorite of N 1.0 but leaves a favorite
                // of N 2.0 enabled.
                IsEnabled = !activeAutomationSoftwareName.Equals(favoriteAutomationSoftwareName, StringComparison.InvariantCulture) ||
                            !activeAutomationSoftwareVersion.Equals(favoriteAutomationSoftwareVersion, StringComparison.InvariantCultureIgnoreCase);
                return;
            }

            IsEnabled = true;
        }

        /// <summary>
        /// OnConfigurationPropertyChanged
        /// </summary>
        /// <param name="sender">An instance of <see cref="object"/></param>
        /// <param name="e">An instance of <see cref="PropertyChangedEventArgs"/></param>
        private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ISolutionConfiguration.DisplayName):
                    OnPropertyChanged(nameof(Header));
                    OnPropertyChanged(nameof(ToolTip));
                    break;

                case nameof(ISolutionConfiguration.SolutionId):
                    // When the configuration's SolutionId changes, the icon is read again from the
                    // favorite and announced explicitly so the view refreshes it.
                    Icon = _Favorite.FavoriteIcon;
                    OnPropertyChanged(nameof(Icon));
                    break;
            }
        }

        /// <summary>
        /// RegisterSoftwareInstallationServiceEventListener
        /// </summary>
        private void RegisterSoftwareInstallationServiceEventListener()
        {
            // The flag limits registration to one, even when LazyInitialize runs again after a
            // failed attempt.
            if (_IsSoftwareInstallationServiceEventListenerRegistered)
            {
                return;
            }

            _SoftwareInstallationServiceEventListener.Register(_SoftwareInstallationService,
                nameof(ISoftwareInstallationServiceContract.ActiveInstallation));

            _IsSoftwareInstallationServiceEventListenerRegistered = true;
        }
    }
}
