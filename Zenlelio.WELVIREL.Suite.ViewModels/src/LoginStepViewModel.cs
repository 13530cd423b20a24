/*
 * Runs a composite start-page login step whose children are the exported ILoginItemStep view
 * models, sorted by Index, and exposes the logged-in user's name. UserName is seeded from the
 * login service in the constructor and then kept current by a weak listener on User. The tooltip
 * is re-localized whenever the settings culture changes.
 */
using System.ComponentModel.Composition;
using System.Linq;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.ZuiIcons.Enumerations;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    [ViewModelExport(typeof(ILoginStepUiContract))]
    class LoginStepViewModel : CompositeStepViewModel<IStep>, ILoginStepUiContract
    {
        #region Fields

        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly ISettingsServiceContract _SettingsService;

        /// <summary>
        /// Null while no user is logged in, because OnUserChanged copies User?.Name.
        /// </summary>
        private string _UserName;

        private readonly IUIWeakPropertyEventListener _LoginUserListener;

        private readonly ILogger<LoginStepViewModel> _Logger;

        #endregion Fields

        #region Constructors

        [ImportingConstructor]
        public LoginStepViewModel(
            [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
            [Import] ILoginServiceContract loginService,
            [Import] ISettingsServiceContract settingsService,
            [Import] IUIWeakEventListenerService weakEventListenerService,
            [Import] ILoggerFactory loggerFactory,
            [Import] ITelemetryLoggerFactory telemetryLoggerFactory)
            : base(string.Empty, string.Empty, EUIZuiIcons.UserCircle2, StepGroup.StartPage, settingsService, weakEventListenerService, loggerFactory, telemetryLoggerFactory)
        {
            _SimpleComponentModelService = simpleComponentModelService;
            _SettingsService = settingsService;

            Command = new DelegateCommand(() => { IsSelected = true; });
            // Calls the handler directly with synthetic arguments. This makes UserName reflect a
            // user who logged in before the listener was registered.
            OnUserChanged(loginService, new System.ComponentModel.PropertyChangedEventArgs(nameof(loginService.User)));
            _LoginUserListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _LoginUserListener.PropertyChanged += OnUserChanged;
            _LoginUserListener.Register(loginService, nameof(loginService.User));

            // Set once here and refreshed only in OnSettingsServicePropertyChanged.
            ToolTip = ResourcesLocalization.Localize(LocalizationKey.ToolTipLogIn, _SettingsService.CultureInfo);
            _SettingsService.PropertyChanged += OnSettingsServicePropertyChanged;

            _Logger = new Microsoft.Extensions.Logging.Logger<LoginStepViewModel>(loggerFactory);
            _Logger.LogTrace("ViewModel is created");
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Keeps the base items first, then appends the ILoginItemStep view models in ascending
        /// Index order. For example, items with Index 3 and 1 are added as 1 then 3.
        /// </summary>
        protected override ThreadSafeObservableCollection<IStep> InitItems()
        {
            var items = base.InitItems();

            items.AddRange(_SimpleComponentModelService.GetContractedViewModelsWithException<ILoginItemStep>().OrderBy(item => item.Index));
            return items;
        }

        /// <summary>
        /// Ignores other property names and any sender that is not an ILoginServiceContract. A null
        /// User sets UserName to null.
        /// </summary>
        private void OnUserChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(ILoginServiceContract.User))
            {
                if(sender is ILoginServiceContract loginService)
                {
                    UserName = loginService.User?.Name;
                }                
            }
        }

        private void OnSettingsServicePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_SettingsService.Culture))
            {
                ToolTip = ResourcesLocalization.Localize(LocalizationKey.ToolTipLogIn, _SettingsService.CultureInfo);
            }
        }

        #endregion Methods

        #region Properties

        public string UserName
        {
            get { return _UserName; }
            // Only OnUserChanged sets this, through SetProperty, so bindings see each change.
            private set { SetProperty(ref _UserName, value); }
        }

        #endregion Properties
    }
}
