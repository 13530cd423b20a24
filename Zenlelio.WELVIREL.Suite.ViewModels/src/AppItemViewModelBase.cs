/*
 * Shared base for app item view models. It holds the app, its software and a cached solution
 * array, and it runs a one-time initialization from an (app, software) tuple. LazyInitialize
 * stores the pair, attaches a weak listener to the software's solution collection, then calls the
 * LazyInitializeInt hook. Solution names and icons come from a cache that derived classes clear by
 * setting _Solutions to null.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

internal abstract class AppItemViewModelBase : HeaderedViewModel, Common.ILazyInitialization<(Contracts.Services.ISoftwareApp app, Contracts.Services.ISoftware software)>
{
    protected readonly global::Zenlelio.WELVIREL.Suite.Common.Services.ISettingsServiceContract _SettingsService;
    protected readonly Microsoft.Extensions.Logging.ILogger _Logger;
    protected Contracts.Services.ISoftware _Software;
    /// <summary>
    /// Stays null until GetSolutionNames or GetSolutionIcons first reads it. Setting it back to
    /// null forces a rebuild.
    /// </summary>
    protected Contracts.Services.ISolution[] _Solutions;
    protected Contracts.Services.ISoftwareApp _App;
    private readonly UI.IUIWeakEnumerableEventListenerExt _SoftwareSolutionsListener;

    /// <summary>
    /// Initializes a new instance of the class <see cref="AppItemViewModelBase"/>.
    /// </summary>
    [ImportingConstructor]
    protected AppItemViewModelBase([Import] UI.IUIWeakEventListenerServiceExt weakEventListenerService,
                                   [Import] global::Zenlelio.WELVIREL.Suite.Common.Services.ISettingsServiceContract settingsService,
                                   [Import] Microsoft.Extensions.Logging.ILoggerFactory loggerFactory)
    {
        _SettingsService = settingsService;
        _Logger = loggerFactory.CreateLogger(GetType());
        _SoftwareSolutionsListener = weakEventListenerService.CreateWeakEnumerableEventListener();
        _SoftwareSolutionsListener.CollectionChanged += OnSoftwareSolutionsCollectionChanged;
    }

    /// <summary>
    /// Returns at once if the instance is already initialized. A null app or a null software throws
    /// ArgumentNullException naming parameters. IsInitialized is set only after LazyInitializeInt
    /// returns, so an exception there leaves the instance uninitialized.
    /// </summary>
    public void LazyInitialize((Contracts.Services.ISoftwareApp app, Contracts.Services.ISoftware software) parameters)
    {
        if (IsInitialized)
        {
            return;
        }
        _App = parameters.app ?? throw new ArgumentNullException(nameof(parameters), "App is null");
        _Software = parameters.software ?? throw new ArgumentNullException(nameof(parameters), "Software is null");
        _SoftwareSolutionsListener.Register(_Software.Solutions);
        LazyInitializeInt();
        IsInitialized = true;
        _Logger.LogTrace("ViewModel is lazy initialized, type: {type}", GetType().Name);
    }

    protected virtual void LazyInitializeInt()
    {
    }

    /// <summary>
    /// When the solution collection has changed.
    /// </summary>
    protected virtual void OnSoftwareSolutionsCollectionChanged(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
    }

    protected IEnumerable<String> GetSolutionNames()
    {
        if (_Solutions == null)
        {
            GetSolutions();
        }
        return _Solutions.Select(s => s.OneLineDisplayName[_SettingsService.Culture]).ToArray();
    }

    /// <summary>
    /// Distinct removes repeated solution objects, then the icons come out sorted by solution Name.
    /// The query is not materialized, so it runs again on each enumeration.
    /// </summary>
    protected IEnumerable<Enum> GetSolutionIcons()
    {
        if (_Solutions == null)
        {
            GetSolutions();
        }
        return _Solutions.Distinct().OrderBy(s => s.Name).Select(s => s.Icon);
    }

    /// <summary>
    /// Keeps only Standard solutions that the app reports as active. A null Solutions collection
    /// gives an empty array, so callers can use Select without a null check.
    /// </summary>
    private void GetSolutions()
    {
        _Solutions ??= _Software.Solutions?
                                .Where(s => s.Type == Contracts.Services.SolutionType.Standard)
                                .Where(s => _App.GetIsActiveForSolution(s)).ToArray()
                       ?? Array.Empty<Contracts.Services.ISolution>();
    }
}
