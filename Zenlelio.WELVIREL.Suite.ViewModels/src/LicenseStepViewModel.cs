/*
 * Builds the license-management step, which groups child license steps under one entry. The
 * constructor stores the component model and settings services, makes the command select this
 * step, and sets a localized tooltip. That tooltip is refreshed whenever the settings service
 * reports a Culture change. The child items come from InitItems, which takes the base collection
 * and appends the ILicenseItemStep view models supplied by the component model service, sorted by
 * their Index.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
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

namespace Zenlelio.WELVIREL.Suite.ViewModels;

/// <summary>
/// License step view model
/// </summary>
[ViewModelExport(typeof(ILicenseStepUiContract))]
internal class LicenseStepViewModel : CompositeStepViewModel<IStep>, ILicenseStepUiContract
{
    /// <summary>
    /// <see cref="ISimpleComponentModelServiceContract"/>
    /// </summary>
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

    /// <summary>
    /// <see cref="ISettingsServiceContract"/>
    /// </summary>
    private readonly ISettingsServiceContract _SettingsService;

    /// <summary>
    /// Initializes new instance of <see cref="LicenseStepViewModel"/>
    /// </summary>
    /// <param name="simpleComponentModelService">instance of type <see cref="ISimpleComponentModelServiceContract"/></param>
    /// <param name="settingsService">instance of type <see cref="ISettingsServiceContract"/></param>
    /// <param name="weakEventListenerService">instance of type <see cref="IUIWeakEventListenerService"/></param>
    /// <param name="loggerFactory">instance of type <see cref="ILoggerFactory"/></param>
    /// <param name="telemetryLoggerFactory">instance of type <see cref="ITelemetryLoggerFactory"/></param>
    [ImportingConstructor]
    public LicenseStepViewModel(
        [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
        [Import] ISettingsServiceContract settingsService,
        [Import] IUIWeakEventListenerService weakEventListenerService,
        [Import] ILoggerFactory loggerFactory,
        [Import] ITelemetryLoggerFactory telemetryLoggerFactory)
        : base(string.Empty, "LicenseManagement", EUIZuiIcons.LicenseKey, StepGroup.Management, settingsService, weakEventListenerService, loggerFactory, telemetryLoggerFactory)
    {
        _SimpleComponentModelService = simpleComponentModelService;
        _SettingsService = settingsService;

        // Executing the command only marks this step as selected; whatever happens on selection is
        // left to the base step handling.
        Command = new DelegateCommand(() => { IsSelected = true; });

        Index = 1;
        // The tooltip is localized once here with the current culture, so it is correct before any
        // Culture change is raised; the handler below only refreshes it.
        ToolTip = ResourcesLocalization.Localize(LocalizationKey.LicenseStepViewModel_ToolTip_Display, _SettingsService.CultureInfo);
        // From here on, every PropertyChanged from the settings service reaches the handler, which
        // ignores all property names except Culture.
        _SettingsService.PropertyChanged += OnSettingsServicePropertyChanged;

        var logger = new Logger<LicenseStepViewModel>(loggerFactory);
        logger.LogTrace("ViewModel is created");
    }

    /// <inheritdoc/>
    [ExcludeFromCodeCoverage]
    protected override ThreadSafeObservableCollection<IStep> InitItems()
    {
        ThreadSafeObservableCollection<IStep> items = base.InitItems();

        // The sort is ascending by Index and stable, so children with equal Index keep the order
        // in which the service returned them. They are appended after whatever the base collection
        // already holds.
        items.AddRange(_SimpleComponentModelService.GetContractedViewModelsWithException<ILicenseItemStep>(1).OrderBy(item => item.Index));

        return items;
    }

    /// <summary>
    /// <see cref="Zenlelio.WELVIREL.Suite.Common.Services.ISettingsServiceContract.PropertyChanged"/>
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnSettingsServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // The property name is compared with ordinal equality, so only an exact match of the
        // Culture name triggers a refresh; a null name does not match.
        if (e.PropertyName == nameof(ISettingsServiceContract.Culture))
        {
            ToolTip = ResourcesLocalization.Localize(LocalizationKey.LicenseStepViewModel_ToolTip_Display, _SettingsService.CultureInfo);
        }
    }
}
