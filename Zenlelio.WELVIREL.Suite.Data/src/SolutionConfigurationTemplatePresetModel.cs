/*
 * Wraps one license preset of a solution configuration template as a bindable model exposing its
 * name, culture-keyed display names and the software licenses it names. OnDataChanged rebuilds the
 * display names when Name or DisplayName changes and re-resolves licenses when the license list
 * changes. A weak listener on the parent software's AvailableLicenses reruns the same resolution.
 * The parent template is reached through the reference passed to the constructor, which the
 * template supplies when it creates presets.
 */
using System.Linq.Expressions;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Data;

internal sealed class SolutionConfigurationTemplatePresetModel
    : BaseModel<SoftwareDataSolutionConfigurationTemplateLicensePreset>, ISolutionConfigurationTemplatePreset
{
    public SolutionConfigurationTemplatePresetModel(
        ISolutionConfigurationTemplateExt parentSolutionConfigurationTemplate,
        IUIWeakEventListenerServiceExt weakEventListenerService,
        ILoggerFactory loggerFactory)
    {
        _ParentSolutionConfigurationTemplate = parentSolutionConfigurationTemplate
            ?? throw new ArgumentNullException(nameof(parentSolutionConfigurationTemplate));
        _Logger = new Logger<SolutionConfigurationTemplatePresetModel>(
            loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));

        // Ties the Name chain to the Name property, which reads Data directly and keeps no copy.
        RegisterNotification(_NameChain, nameof(Name));

        // Licenses are resolved against AvailableLicenses, so changes to that collection rebuild
        // them.
        _LicensesListener = weakEventListenerService.CreateWeakEnumerableEventListener();
        _LicensesListener.Register(_ParentSolutionConfigurationTemplate.ParentSolution.ParentSoftware.AvailableLicenses);
        _LicensesListener.CollectionChanged += (_, _) =>
        {
            UpdateLicenses();
        };

        _Logger.LogTrace("Model is created");
    }

    protected override void OnDataChanged(IReadOnlyList<IDataDifferenceChainList> changes)
    {
        base.OnDataChanged(changes);
        if (CheckChain(changes, _NameChain, false)
            || CheckChain(changes, _DisplayNameChain))
        {
            // Both chains feed one dictionary, built from the data's DisplayName together with its
            // Name, which GetCultureDictionary receives along with the logger.
            DisplayName = GetCultureDictionary(Data.DisplayName, Data.Name, _Logger);
            OnPropertyChanged(nameof(DisplayName));
            // OneLineDisplayName returns the same dictionary, so it is notified too.
            OnPropertyChanged(nameof(OneLineDisplayName));
        }
        if (CheckChain(changes, _LicensesChain))
        {
            UpdateLicenses();
        }
    }

    /// <summary>
    /// Skipped while Data is null, so Licenses stays null until data arrives. Here the data
    /// licenses are plain name strings, each matched, ignoring case, to the first AvailableLicenses
    /// entry. Unknown names are logged and removed, so the list can be shorter than the data's.
    /// </summary>
    private void UpdateLicenses()
    {
        if (Data is not null)
        {
            Licenses = Data.Licenses
                .Select((dataLicense) =>
                {
                    var license = _ParentSolutionConfigurationTemplate.ParentSolution.ParentSoftware.AvailableLicenses.FirstOrDefault((softwareLicense) =>
                    {
                        return string.Equals(softwareLicense.Name, dataLicense, StringComparison.InvariantCultureIgnoreCase);
                    });
                    if (license is null)
                    {
                        _Logger.LogError("{licenseName} is unknown", dataLicense);
                    }
                    return license;
                })
                .Where((license) => license is not null)
                .ToList();
            OnPropertyChanged(nameof(Licenses));
        }
    }

    public string Name => Data.Name;

    public IReadOnlyDictionary<SuiteCulture, string> DisplayName { get; private set; }
    public IReadOnlyDictionary<SuiteCulture, string> OneLineDisplayName => DisplayName;

    public IReadOnlyList<ISoftwareLicense> Licenses { get; private set; }

    private static readonly string _NameChain = GetPropertyChain(x => x.Name);
    private static readonly string _DisplayNameChain = GetPropertyChain(x => x.DisplayName);
    private static readonly string _LicensesChain = GetPropertyChain(x => x.Licenses);

    private readonly ISolutionConfigurationTemplateExt _ParentSolutionConfigurationTemplate;
    private readonly ILogger<SolutionConfigurationTemplatePresetModel> _Logger;
    private readonly IUIWeakEnumerableEventListenerExt _LicensesListener;
}
