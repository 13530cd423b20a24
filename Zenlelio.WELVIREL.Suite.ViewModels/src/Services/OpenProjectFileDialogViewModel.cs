/*
 * Runs a modal dialog where the user picks which installed product, major version, and solution or
 * configuration should handle a project file, either to open it (Open mode) or to edit a stored
 * association (Edit mode). LazyInitialize must run first: it stores the path and association,
 * builds the buttons, groups the matching software into bundle item view models in Items, and
 * preselects an entry. The selection is kept as one id string, SelectedItemId, which is a
 * solution's GeneratedId or a configuration's Id, and its setter clears IsSelected on every other
 * entry. The button commands resolve that id back through the Items tree to start the project,
 * save the association through the software data service, or both, then set Result and close.
 */
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services
{
    /// <summary>
    /// NonShared creation gives each import its own instance, so the per-file state below is never
    /// shared between two open dialogs.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewModelExport(typeof(IOpenProjectFileDialogUiContract))]
    internal sealed class OpenProjectFileDialogViewModel : SuiteModalDialogViewModel<bool>, IOpenProjectFileDialogUiContract,
        ILazyInitialization<( string filePath, OpenProjectFileDialogMode mode, string? associationSoftwareName, string? associationMajorVersion, string? associationId, string? associationDisplayName )>
    {
        private readonly ILogger<CreateShortcutDialogViewModel> _Logger;
        private readonly ISoftwareDataServiceContract _SoftwareDataService;
        private readonly ISettingsServiceContract _SettingsService;
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

        private readonly DelegateCommand<IDialogButtonViewModel> _OpenCommand;
        private readonly DelegateCommand<IDialogButtonViewModel> _SaveAndOpenCommand;
        /// <summary>
        /// The can-execute predicate reads SelectedItemId but is re-queried only when the
        /// IsValidItem setter calls RaiseCanExecuteChanged.
        /// </summary>
        private readonly DelegateCommand<IDialogButtonViewModel> _SaveCommand;
        private readonly DelegateCommand<IDialogButtonViewModel> _CancelCommand;

        /// <summary>
        /// Filled in place by InitializeButtons and handed out directly by Buttons.
        /// </summary>
        private readonly List<IUIDialogButton> _Buttons = [];

        /// <summary>
        /// Set once by LazyInitialize; in Edit mode the association fields must describe the stored
        /// association to preselect.
        /// </summary>
        private OpenProjectFileDialogMode _DialogMode;
        private string? _AssociationSoftwareName;
        private string? _AssociationMajorVersion;
        private string? _AssociationId;
        private string? _AssociationDisplayName;
        /// <summary>
        /// Passed to every bundle item view model so that it can filter by the same extension.
        /// </summary>
        private string? _ProjectExtension;
        private string? _FilePath;

        /// <summary>
        /// Holds either a solution's GeneratedId or a configuration's Id; the lookups that read it
        /// compare ignoring case.
        /// </summary>
        private string? _SelectedItemId;
        private bool _ShowInfoPanel;
        /// <summary>
        /// Stays false until a selection is made, which picks the Key1131 text that names the
        /// missing association.
        /// </summary>
        private bool _IsValidItem;

        [ImportingConstructor]
        public OpenProjectFileDialogViewModel([Import] ISuiteDialogServiceExContract suiteDialogService,
            [Import] ISoftwareDataServiceContract softwareDataService, [Import] ISettingsServiceContract settingsService,
            [Import] ISimpleComponentModelServiceContract simpleComponentModelService, [Import] ILoggerFactory loggerFactory) : base(suiteDialogService)
        {
            _SoftwareDataService = softwareDataService;
            _SettingsService = settingsService;
            _SimpleComponentModelService = simpleComponentModelService;
            _Logger = new Logger<CreateShortcutDialogViewModel>(loggerFactory);

            _OpenCommand = new DelegateCommand<IDialogButtonViewModel>(OnOpenFile);
            // Has no can-execute predicate, so it stays enabled with nothing selected;
            // SaveAssociationAsync then logs a warning and leaves the dialog open.
            _SaveAndOpenCommand = new DelegateCommand<IDialogButtonViewModel>(async _ => await SaveAssociationAsync(openProject: true));
            _SaveCommand = new DelegateCommand<IDialogButtonViewModel>(async _ => await SaveAssociationAsync(openProject: false),
                _ => !string.IsNullOrWhiteSpace(SelectedItemId));
            _CancelCommand = new DelegateCommand<IDialogButtonViewModel>(OnCancel);

            _Logger.LogTrace("ViewModel is created");
        }

        /// <summary>
        /// A second call is ignored, even with other parameters. An unsupported mode throws from
        /// InitializeButtons after the fields are stored but before IsInitialized is set, so a
        /// later call can try again. In Edit mode the name, major version and id must not be blank,
        /// while the display name may be empty but not null.
        /// </summary>
        public void LazyInitialize((string filePath, OpenProjectFileDialogMode mode, string? associationSoftwareName,
            string? associationMajorVersion, string? associationId, string? associationDisplayName) parameters)
        {
            if (IsInitialized) return;

            // Checked before Path.GetExtension and before anything is stored, so a null path
            // leaves the instance untouched.
            ArgumentNullException.ThrowIfNull(parameters.filePath);

            _FilePath = parameters.filePath;
            _DialogMode = parameters.mode;
            _AssociationSoftwareName = parameters.associationSoftwareName;
            _AssociationMajorVersion = parameters.associationMajorVersion;
            _AssociationId = parameters.associationId;
            _AssociationDisplayName = parameters.associationDisplayName;

            if (_DialogMode == OpenProjectFileDialogMode.Edit)
            {
                ArgumentException.ThrowIfNullOrWhiteSpace(_AssociationSoftwareName);
                ArgumentException.ThrowIfNullOrWhiteSpace(_AssociationMajorVersion);
                ArgumentException.ThrowIfNullOrWhiteSpace(_AssociationId);
                ArgumentNullException.ThrowIfNull(_AssociationDisplayName);
            }

            InitializeButtons(_DialogMode);
            // The extension is stored without its leading dot, e.g. "C:\p\demo.prj" gives "prj",
            // and is matched against ProjectExtensions ignoring case; a path with no extension
            // gives an empty string.
            _ProjectExtension = Path.GetExtension(_FilePath).TrimStart('.');

            // Only installed products whose solutions or configuration template list this extension
            // are offered, as the file check accepted them. Entries sharing a Name form one bundle,
            // ordered by the culture-specific one-line name of its highest version.
            var softwareBundles = _SoftwareDataService.SoftwareList.Where(s => s.IsInstalled && s.Type == SoftwareType.Product)
                .Where(s => s.Solutions != null && s.Solutions.Any(sol =>
                    sol.ProjectExtensions != null && sol.ProjectExtensions.Contains(_ProjectExtension, StringComparer.InvariantCultureIgnoreCase) ||
                    sol.ConfigurationTemplate?.ProjectExtensions != null && sol.ConfigurationTemplate.ProjectExtensions.Contains(_ProjectExtension, StringComparer.InvariantCultureIgnoreCase)))
                .GroupBy(s => s.Name).OrderBy(bundle => bundle.MaxBy(s => s.Version)!.OneLineDisplayName[_SettingsService.Culture]);

            // Items must be assigned before SelectInitialItem, because both the selection helpers
            // and the SelectedItemId setter walk it.
            Items = softwareBundles.Select(CreateItemViewModel).ToArray();

            SelectInitialItem();
            IsInitialized = true;
        }

        /// <summary>
        /// Cancel always comes first. Open mode then adds Open and the default Save-and-open, and
        /// Edit mode adds only the default Save. The change notification is needed because the list
        /// is changed in place rather than replaced.
        /// </summary>
        private void InitializeButtons(OpenProjectFileDialogMode dialogMode)
        {
            _Buttons.Clear();

            _Buttons.Add(new UIDialogButton(ResourcesLocalization.Localize(LocalizationKey.Key1083, CultureInfo.CurrentUICulture), _CancelCommand, isCancel: true, isDefault: false));

            switch (dialogMode)
            {
                case OpenProjectFileDialogMode.Open:
                    _Buttons.Add(new UIDialogButton(ResourcesLocalization.Localize(LocalizationKey.Key1082, CultureInfo.CurrentUICulture), _OpenCommand));
                    _Buttons.Add(new UIDialogButton(ResourcesLocalization.Localize(LocalizationKey.Key1084, CultureInfo.CurrentUICulture), _SaveAndOpenCommand, isCancel: false, isDefault: true));
                    break;
                case OpenProjectFileDialogMode.Edit:
                    _Buttons.Add(new UIDialogButton(ResourcesLocalization.Localize(LocalizationKey.Key1127, CultureInfo.CurrentUICulture), _SaveCommand, isCancel: false, isDefault: true));
                    break;
                default:
                    throw new NotSupportedException();
            }

            OnPropertyChanged(nameof(Buttons));
        }

        /// <summary>
        /// In Open mode a failed selection only logs. In Edit mode a missing association shows the
        /// info panel, and since IsValidItem stays false, InfoDescription names the stored display
        /// name.
        /// </summary>
        private void SelectInitialItem()
        {
            if (_DialogMode == OpenProjectFileDialogMode.Open)
            {
                SelectFirstItem();
            }
            else if (!TrySelectAssociationItem())
            {
                ShowInfoPanel = true;
            }
        }

        /// <summary>
        /// Walks the bundles whose Name matches the stored name, then their versions whose
        /// MajorVersion matches, and in each version checks solutions before configurations, all
        /// ignoring case. For example, if version 3 has both a solution and a configuration with Id
        /// "cfg1", the solution wins and tab 0 is shown. Logs a warning and returns false when
        /// nothing matches.
        /// </summary>
        private bool TrySelectAssociationItem()
        {
            foreach (var matchingBundle in Items.Where(item => string.Equals(item.Name, _AssociationSoftwareName, StringComparison.InvariantCultureIgnoreCase)))
            {
                var matchingItem = matchingBundle.Items
                    .Where(item => string.Equals(item.MajorVersion, _AssociationMajorVersion, StringComparison.InvariantCultureIgnoreCase));

                foreach (var softwareItem in matchingItem)
                {
                    var matchingSolution = softwareItem.Items.FirstOrDefault(item => string.Equals(item.Id, _AssociationId, StringComparison.InvariantCultureIgnoreCase));
                    if (matchingSolution != null)
                    {
                        matchingBundle.SelectedItem = softwareItem;
                        // Tab 0 is used for solution matches and tab 1 for configuration matches.
                        softwareItem.SelectedTabIndex = 0;
                        matchingSolution.IsSelected = true;
                        // Stores the GeneratedId even though the match was on Id, because the
                        // selection and the start lookup key solutions by GeneratedId. Setting it
                        // after IsSelected lets the setter clear every other entry.
                        SelectedItemId = matchingSolution.GeneratedId;
                        return true;
                    }
                    var matchingConfiguration = softwareItem.Configurations.FirstOrDefault(item => string.Equals(item.Id, _AssociationId, StringComparison.InvariantCultureIgnoreCase));
                    if (matchingConfiguration != null)
                    {
                        matchingBundle.SelectedItem = softwareItem;
                        softwareItem.SelectedTabIndex = 1;
                        matchingConfiguration.IsSelected = true;
                        SelectedItemId = matchingConfiguration.Id;
                        return true;
                    }
                }
            }
            _Logger.LogWarning("Could not preselect project file association for {filePath}: software '{softwareName}' {majorVersion}, id '{id}'", _FilePath, _AssociationSoftwareName, _AssociationMajorVersion, _AssociationId);
            return false;
        }

        /// <summary>
        /// Looks only at the first version of the first bundle. It prefers that version's first
        /// solution and otherwise takes its first configuration, without trying later versions or
        /// bundles. If nothing is found, SelectedItemId stays null and Save stays disabled.
        /// </summary>
        private void SelectFirstItem()
        {
            var initialSoftwareItem = Items.FirstOrDefault()?.Items.FirstOrDefault();
            if (initialSoftwareItem == null)
            {
                _Logger.LogWarning("Could not select initial project file association item for {filePath}", _FilePath);
                return;
            }
            var initialSolutionItem = initialSoftwareItem.Items.FirstOrDefault();
            if (initialSolutionItem != null)
            {
                initialSolutionItem.IsSelected = true;
                SelectedItemId = initialSolutionItem.GeneratedId;
                return;
            }
            var initialConfigurationItem = initialSoftwareItem.Configurations.FirstOrDefault();
            if (initialConfigurationItem == null)
            {
                _Logger.LogWarning("Could not select initial project file association configuration for {filePath}", _FilePath);
                return;
            }
            initialConfigurationItem.IsSelected = true;
            SelectedItemId = initialConfigurationItem.Id;
        }

        /// <summary>
        /// Passes the grouped software, the extension without its dot and this dialog to each
        /// bundle item view model, then initializes it.
        /// </summary>
        private IDialogSoftwareBundleItemUiContract CreateItemViewModel(IEnumerable<ISoftware> softwareBundle) =>
            _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IDialogSoftwareBundleItemUiContract>()
                .AddLazyParameter(softwareBundle).AddLazyParameter(_ProjectExtension).AddLazyParameter(this).LazyInitialize();

        /// <summary>
        /// Starts the project without saving any association. Result is set to true even when no
        /// selected entry is found and nothing was started.
        /// </summary>
        private void OnOpenFile(IDialogButtonViewModel viewModel)
        {
            StartSelectedProject();
            Result = true;
            Close();
        }

        /// <summary>
        /// Resolves the selection before doing anything else, and returns with the dialog still
        /// open if it fails. With openProject the project is started before saving, so a failed
        /// save leaves it running while the error is logged and the dialog stays open. Result is
        /// set only after the save completes.
        /// </summary>
        private async Task SaveAssociationAsync(bool openProject)
        {
            var selectedAssociation = FindSelectedAssociationData();
            if (!selectedAssociation.HasValue)
            {
                _Logger.LogWarning("Could not determine selected item details to save association for {filePath}", _FilePath);
                return;
            }

            if (openProject)
            {
                StartSelectedProject();
            }

            try
            {
                // Not null here, because LazyInitialize rejected a null path.
                await _SoftwareDataService.SaveProjectFileAssociationsAsync(_FilePath!, selectedAssociation.Value.softwareName,
                    selectedAssociation.Value.version, selectedAssociation.Value.id, selectedAssociation.Value.displayName);

                Result = true;
                Close();
            }
            catch (Exception exception)
            {
                _Logger.LogError(exception, "Failed to save project file association for {filePath}", _FilePath);
            }
        }

        private void OnCancel(IDialogButtonViewModel viewModel)
        {
            _Logger.LogDebug("User canceled open project file dialog");
            Result = false;
            Close();
        }

        /// <summary>
        /// Searches every bundle and version, matching solutions by GeneratedId first and then
        /// configurations by Id. If neither matches, nothing is started.
        /// </summary>
        private void StartSelectedProject()
        {
            var selectedSolutionItem = Items.SelectMany(item => item.Items).SelectMany(item => item.Items)
                .FirstOrDefault(item => item.GeneratedId.Equals(_SelectedItemId, StringComparison.InvariantCultureIgnoreCase));

            if (selectedSolutionItem != null)
            {
                selectedSolutionItem.StartProject(_FilePath);
                return;
            }

            var selectedConfigurationItem = Items.SelectMany(item => item.Items).SelectMany(item => item.Configurations)
                .FirstOrDefault(item => item.Id.Equals(_SelectedItemId, StringComparison.InvariantCultureIgnoreCase));

            selectedConfigurationItem?.StartProject(_FilePath);
        }

        /// <summary>
        /// Returns the bundle Name, the version's MajorVersion, the entry's Id (not the GeneratedId
        /// for solutions) and a display name: the header text for a solution or ConfigurationName
        /// for a configuration. Returns null when no entry matches, for example while
        /// SelectedItemId is null.
        /// </summary>
        private (string softwareName, string version, string id, string displayName)? FindSelectedAssociationData()
        {
            foreach (var softwareBundle in Items)
            {
                foreach (var softwareItem in softwareBundle.Items)
                {
                    var solutionItem = softwareItem.Items.FirstOrDefault(s => s.GeneratedId.Equals(_SelectedItemId, StringComparison.InvariantCultureIgnoreCase));
                    if (solutionItem != null)
                    {
                        return (softwareBundle.Name, softwareItem.MajorVersion, solutionItem.Id, solutionItem.Header!.ToString()!);
                    }

                    var configurationItem = softwareItem.Configurations.FirstOrDefault(c => c.Id.Equals(_SelectedItemId, StringComparison.InvariantCultureIgnoreCase));
                    if (configurationItem != null)
                    {
                        return (softwareBundle.Name, softwareItem.MajorVersion, configurationItem.Id, configurationItem.ConfigurationName);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilt on each read of InfoDescription, so its text follows IsValidItem.
        /// </summary>
        private ResourcesLocalizationData GetInfoDescription()
        {
            if (!_IsValidItem)
            {
                return new ResourcesLocalizationData(LocalizationKey.Key1131, _ => _AssociationDisplayName!);
            }
            return new ResourcesLocalizationData(LocalizationKey.Key1132);
        }

        public override bool IsDragMoveAllowed => true;

        public override string Caption => ResourcesLocalization.Localize(LocalizationKey.Key1085);

        public override IList<IUIDialogButton> Buttons => _Buttons;

        /// <summary>
        /// Assigned only in LazyInitialize and never replaced after that.
        /// </summary>
        public IReadOnlyList<IDialogSoftwareBundleItemUiContract> Items { get; private set; }

        /// <summary>
        /// Runs only when the value actually changes. It clears IsSelected on each solution whose
        /// GeneratedId differs and each configuration whose Id differs, comparing exactly. It never
        /// sets IsSelected on the match itself, which is left to the caller.
        /// </summary>
        public string? SelectedItemId
        {
            get => _SelectedItemId;
            set
            {
                if (SetProperty(ref _SelectedItemId, value))
                {
                    // A bundle whose Items is null is treated as having no versions.
                    foreach (var softwareItem in Items.SelectMany(s => s.Items ?? Enumerable.Empty<IDialogSoftwareItemUiContract>()))
                    {
                        foreach (var solutionItem in softwareItem.Items.Where(solutionItem => _SelectedItemId != solutionItem.GeneratedId))
                        {
                            solutionItem.IsSelected = false;
                        }
                        foreach (var configurationItem in softwareItem.Configurations.Where(configurationItem => _SelectedItemId != configurationItem.Id))
                        {
                            configurationItem.IsSelected = false;
                        }
                    }
                    // Set to true on every change, including a change to null, and nothing in this
                    // class sets it back to false.
                    IsValidItem = true;
                }
            }
        }

        /// <summary>
        /// Set to true only in Edit mode, when the stored association cannot be found among Items.
        /// </summary>
        public bool ShowInfoPanel
        {
            get => _ShowInfoPanel;
            private set => SetProperty(ref _ShowInfoPanel, value);
        }

        public bool IsValidItem
        {
            get => _IsValidItem;
            private set
            {
                // Both follow-up notifications depend on the value: the Save command's can-execute
                // state and the InfoDescription text.
                if (SetProperty(ref _IsValidItem, value))
                {
                    _SaveCommand.RaiseCanExecuteChanged();
                    OnPropertyChanged(nameof(InfoDescription));
                }
            }
        }

        public ILocalizationData InfoDescription => GetInfoDescription();
    }
}
