/*
 * Exposes one solution configuration template's data as a bindable model: a list of resolved
 * licenses, a collection of preset child models, a parsed license-visibility value and computed
 * project extensions. Data changes arrive through OnDataChanged, which checks each watched
 * property chain and rebuilds only the affected view. License resolution also reruns when the
 * parent software's AvailableLicenses collection raises a change, through a weak listener. Presets
 * are child models built by this class with this template as their parent, and property-change
 * locking is applied to them together with the template.
 */
using System.Linq.Expressions;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Data;

internal sealed class SolutionConfigurationTemplateModel
    : BaseModel<SoftwareDataSolutionConfigurationTemplate>, ISolutionConfigurationTemplateExt
{
    /// <summary>
    /// mainThreadService is needed only for its synchronization context, on which the presets
    /// collection is created; it is checked but not stored.
    /// </summary>
    public SolutionConfigurationTemplateModel(
        ISolutionExt parentSolution,
        IMainThreadServiceContract mainThreadService,
        IUIWeakEventListenerServiceExt weakEventListenerService,
        ILoggerFactory loggerFactory)
    {
        ArgumentNullException.ThrowIfNull(mainThreadService);

        ParentSolution = parentSolution
            ?? throw new ArgumentNullException(nameof(parentSolution));
        _WeakEventListenerService = weakEventListenerService
            ?? throw new ArgumentNullException(nameof(weakEventListenerService));
        _LoggerFactory = loggerFactory
            ?? throw new ArgumentNullException(nameof(loggerFactory));
        _Logger = new Logger<SolutionConfigurationTemplateModel>(loggerFactory);

        _Presets = new ThreadSafeObservableCollection<SolutionConfigurationTemplatePresetModel>(mainThreadService.SynchronizationContext);

        // The weak listener is kept in a field, and its handler rebuilds Licenses whenever the
        // software's AvailableLicenses collection reports a change.
        _LicensesListener = weakEventListenerService.CreateWeakEnumerableEventListener();
        _LicensesListener.Register(ParentSolution.ParentSoftware.AvailableLicenses);
        _LicensesListener.CollectionChanged += (_, _) =>
        {
            UpdateLicenses();
        };
        // ProjectExtensions has no backing field and is recomputed on every read, so its data
        // chain is tied to its property name here.
        RegisterNotification(_ProjectExtensionsChain, nameof(ProjectExtensions));

        _Logger.LogTrace("Model is created");
    }

    /// <summary>
    /// Locks the template before its presets; UnlockUpdatePropertyChanged reverses that order, so
    /// the presets are released while the template is still locked.
    /// </summary>
    public override void LockUpdatePropertyChanged()
    {
        base.LockUpdatePropertyChanged();
        BaseModel<SoftwareDataSolutionConfigurationTemplate>.LockUpdatePropertyChanged(Presets.Cast<IModel>());
    }

    public override void UnlockUpdatePropertyChanged()
    {
        BaseModel<SoftwareDataSolutionConfigurationTemplate>.UnlockUpdatePropertyChanged(Presets.Cast<IModel>());
        base.UnlockUpdatePropertyChanged();
    }

    protected override void OnDataChanged(IReadOnlyList<IDataDifferenceChainList> changes)
    {
        base.OnDataChanged(changes);
        if (BaseModel<SoftwareDataSolutionConfigurationTemplate>.CheckChain(changes, _LicensesChain))
        {
            UpdateLicenses();
        }
        if (BaseModel<SoftwareDataSolutionConfigurationTemplate>.CheckChain(changes, _PresetsChain))
        {
            UpdatePresets();
        }
        if (BaseModel<SoftwareDataSolutionConfigurationTemplate>.CheckChain(changes, _LicenseVisibilityChain, false))
        {
            // Parsing ignores case, so "internaluseonly" yields InternalUseOnly. A null, empty or
            // unrecognized string also falls back to InternalUseOnly instead of throwing.
            LicenseVisibility = System.Enum.TryParse(Data.LicenseVisibility, true, out SolutionConfigurationTemplateLicenseVisibility licenseVisibility) ? licenseVisibility : SolutionConfigurationTemplateLicenseVisibility.InternalUseOnly;
            OnPropertyChanged(nameof(LicenseVisibility));
        }
    }

    /// <summary>
    /// Does nothing while Data is null, which leaves Licenses null until data arrives. Each data
    /// license is matched by name, ignoring case, to the first entry of the software's AllLicenses,
    /// and its IsMandatory flag becomes the tuple's boolean. Unknown names are logged and dropped:
    /// data names Pro and Legacy against software licenses PRO and Basic give one tuple, for PRO.
    /// </summary>
    private void UpdateLicenses()
    {
        if (Data is not null)
        {
            Licenses = Data.Licenses
                .Select((dataLicense) =>
                {
                    var license = ParentSolution.ParentSoftware.AllLicenses.FirstOrDefault((softwareLicense) =>
                    {
                        return string.Equals(softwareLicense.Name, dataLicense.Name, StringComparison.InvariantCultureIgnoreCase);
                    });
                    if (license is null)
                    {
                        _Logger.LogError("{licenseName} is unknown", dataLicense.Name);
                    }
                    return (license, dataLicense.IsMandatory);
                })
                .Where((tuple) => Equals(tuple.license, null) == false)
                .ToList();
            OnPropertyChanged(nameof(Licenses));
        }
    }

    private void UpdatePresets()
    {
        // A missing LicensePresets list is replaced by an empty one, so the update still runs,
        // with no items. Preset models are paired with data items by exact, case-sensitive Name,
        // and the factory builds new models with this template as their parent.
        UpdateModelList(
            _Presets,
            Data.LicensePresets ?? new ListData<SoftwareDataSolutionConfigurationTemplateLicensePreset>(),
            () =>
            {
                return new SolutionConfigurationTemplatePresetModel(
                    this,
                    _WeakEventListenerService,
                    _LoggerFactory);
            },
            dataItem => dataItem,
            ((IModel)this).DataComparerFactory,
            (preset, dataPreset) => preset.Name.Equals(dataPreset.Name, System.StringComparison.InvariantCulture));
    }

    public IReadOnlyList<(ISoftwareLicense License, bool IsVisibleOnEndUser)> Licenses { get; private set; }

    public IReadOnlyObservableCollection<ISolutionConfigurationTemplatePreset> Presets => _Presets;

    public SolutionConfigurationTemplateLicenseVisibility LicenseVisibility { get; private set; }

    public ISolutionExt ParentSolution { get; }
    /// <summary>
    /// Computed on every read from the data's list plus the solution id, the software name and the
    /// software major version.
    /// </summary>
    public IReadOnlyList<string> ProjectExtensions => ProjectExtensionsHelpers.GetProjectExtensions(Data.ProjectExtensions, ParentSolution.Id, ParentSolution.ParentSoftware.Name, ParentSolution.ParentSoftware.GetMajorVersionAsVersion());

    ISolution ISolutionConfigurationTemplate.Solution => ParentSolution;

    /// <summary>
    /// Property paths into the data type, matched against incoming changes in OnDataChanged and
    /// passed to RegisterNotification.
    /// </summary>
    private static readonly string _LicenseVisibilityChain = GetPropertyChain(x => x.LicenseVisibility);
    private static readonly string _LicensesChain = GetPropertyChain(x => x.Licenses);
    private static readonly string _PresetsChain = GetPropertyChain(x => x.LicensePresets);
    private static readonly string _ProjectExtensionsChain = GetPropertyChain(x => x.ProjectExtensions);

    private readonly IUIWeakEventListenerServiceExt _WeakEventListenerService;
    private readonly ILoggerFactory _LoggerFactory;
    private readonly ILogger<SolutionConfigurationTemplateModel> _Logger;
    private readonly ThreadSafeObservableCollection<SolutionConfigurationTemplatePresetModel> _Presets;
    private readonly IUIWeakEnumerableEventListenerExt _LicensesListener;
}
