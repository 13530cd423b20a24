using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    [ViewModelExport(typeof(IAboutSettingsStepUiContract))]
    internal class AboutSettingsStepViewModel : SettingsStepItemViewModel<IAboutSettingsStepUiContract>,
                                                IAboutSettingsStepUiContract
    {
        private readonly IApplicationServiceContract _AppService;
        private readonly IApiServerServiceContract _ApiServerService;
        private readonly ISettingsServiceContract _SettingsService;
        private readonly IFileServiceContract _FileService;
        private string _FrameworkAgreementFilePath;
        private string _CopyrightYear;
        private string _ApiServerVersion;
        private readonly ILogger<AboutSettingsStepViewModel> _Logger;

        [ImportingConstructor]
        public AboutSettingsStepViewModel([Import] ISimpleComponentModelServiceContract simpleComponentModelService,
                                          [Import] IApplicationServiceContract appService,
                                          [Import] IApiServerServiceContract apiServerService,
                                          [Import] ISettingsServiceContract settingsService,
                                          [Import] IFileServiceContract fileService,
                                          [Import] Microsoft.Extensions.Logging.ILoggerFactory loggerFactory)
            : base(simpleComponentModelService, LocalizationKey.Settings_AboutStep_Title, "About", 100)
        {
            _AppService = appService;
            _ApiServerService = apiServerService;
            _SettingsService = settingsService;
            _FileService = fileService;
            // The year is formatted with the settings culture; OnSelectionChanged repeats this so
            // a later culture change is reflected the next time the step is shown.
            CopyrightYear = _AppService.CreationDate.Year.ToString(_SettingsService.CultureInfo);
            ProductVersion = _AppService.ProductVersion;
            ProductName = _AppService.Name;
            // The license text is read once here, so a change to the license file after
            // construction is not picked up.
            ThirdPartyLicenseText = GetThirdPartyLicenseText();
            _SettingsService.PropertyChanged += OnSettingsServicePropertyChanged;

            _Logger = loggerFactory.CreateLogger<AboutSettingsStepViewModel>();

            _Logger.LogTrace("ViewModel is created");
        }

        public string ProductName { get; }

        public string ProductVersion { get; }

        /// <summary>
        /// The first read blocks on GetVersionAsync through Result and stores the outcome; later
        /// reads return the stored string. A null version is replaced by the localized no-version
        /// text, and that fallback is cached too, so the server is not asked again.
        /// </summary>
        public string ApiServerVersion => _ApiServerVersion ?? (_ApiServerVersion = _ApiServerService.GetVersionAsync().Result ?? Texts.About_NoApiVersion);

        public string CopyrightYear
        {
            get => _CopyrightYear;
            private set => SetProperty(ref _CopyrightYear, value);
        }

        public string ThirdPartyLicenseText { get; }

        /// <summary>
        /// Gets the path to the framework agreement file
        /// </summary>
        public string FrameworkAgreementFilePath
        {
            get => _FrameworkAgreementFilePath;
            private set => SetProperty(ref _FrameworkAgreementFilePath, value);
        }

        /// <summary>
        /// Runs the base handling first, then refreshes state only when the step becomes selected.
        /// FrameworkAgreementFilePath stays null until the first selection.
        /// </summary>
        public override void OnSelectionChanged()
        {
            base.OnSelectionChanged();

            if (IsSelected)
            {
                FrameworkAgreementFilePath = _SettingsService.FrameworkAgreementFileName;
                CopyrightYear = _AppService.CreationDate.Year.ToString(_SettingsService.CultureInfo);
            }
        }

        /// <summary>
        /// Only a change to Culture matters here; Header is re-announced so bindings fetch the
        /// title again in the new language.
        /// </summary>
        private void OnSettingsServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, nameof(ISettingsServiceContract.Culture), StringComparison.InvariantCulture))
            {
                OnPropertyChanged(nameof(Header));
            }
        }

        /// <summary>
        /// Returns null when no license file name is configured, without touching the file service;
        /// otherwise returns the whole file content.
        /// </summary>
        private string GetThirdPartyLicenseText()
        {
            if (_SettingsService.LicenseInfoFileName == null) return null;
            return _FileService.ReadAllText(_SettingsService.LicenseInfoFileName);
        }
    }
}
