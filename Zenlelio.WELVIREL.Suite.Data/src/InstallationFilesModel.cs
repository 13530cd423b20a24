/*
 * Exposes an installation file set, with the installer, its command-line options, the download
 * location and the cleanup flag. It keeps a child collection of per-file models in step with the
 * data's file list. When the file list or anything inside it changes, UpdateModelList reuses
 * children whose name matches a data entry, creates the rest, and removes the surplus. It then
 * hands each child a composite data set that combines the file entry with this model's software,
 * version and download location. The child collection is bound to the main thread's
 * synchronization context.
 */
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Data;

internal class InstallationFilesModel : BaseModel<InstallationFilesDataSet>, IInstallationFilesExt
{
    /// <summary>
    /// Resolves to "Files.Files", which OnDataChanged checks with child changes included.
    /// </summary>
    private static readonly string _FilesChain = GetPropertyChain(x => x.Files.Files);

    private static readonly string _InstallerChain = GetPropertyChain(x => x.Files.Installer);

    private static readonly string _InstallerCommandLineOptionsChain = GetPropertyChain(x => x.Files.InstallerCommandLineOptions);

    private static readonly string _UninstallerCommandLineOptionsChain = GetPropertyChain(x => x.Files.UninstallerCommandLineOptions);

    private static readonly string _DownloadLocationChain = GetPropertyChain(x => x.Files.DownloadLocation);

    private static readonly string _DeleteFilesAfterInstallationChain = GetPropertyChain(x => x.Files.DeleteFilesAfterInstallation);

    private readonly ISettingsServiceContract _SettingsService;

    private readonly IUIWeakEventListenerService _WeakEventListenerService;

    private readonly ILoggerFactory _LoggerFactory;

    private readonly ILogger<InstallationFilesModel> _Logger;

    /// <summary>
    /// Shared by the same instance through Files, so consumers observe inserts and removals as they
    /// happen.
    /// </summary>
    private readonly ThreadSafeObservableCollection<InstallationFileModel> _Files;

    public IReadOnlyList<IInstallationFileExt> Files => _Files;

    public string Installer => Data.Files.Installer;

    public string InstallerCommandLineOptions => Data.Files.InstallerCommandLineOptions;

    public string UninstallerCommandLineOptions => Data.Files.UninstallerCommandLineOptions;

    public bool InstallAsAdmin => Data.Files.InstallAsAdmin;

    public string DownloadLocation => Data.Files.DownloadLocation;

    public bool DeleteFilesAfterInstallation => Data.Files.DeleteFilesAfterInstallation;

    public InstallationFilesModel(IMainThreadServiceContract mainThreadService, ISettingsServiceContract settingsService, IUIWeakEventListenerService weakEventListenerService, ILoggerFactory loggerFactory)
    {
        ArgumentNullException.ThrowIfNull(mainThreadService);
        _SettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
        _WeakEventListenerService = weakEventListenerService ?? throw new ArgumentNullException(nameof(weakEventListenerService));
        _LoggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
        _Logger = new Logger<InstallationFilesModel>(loggerFactory);
        // Ties collection notifications to the main thread's synchronization context.
        _Files = new ThreadSafeObservableCollection<InstallationFileModel>(mainThreadService.SynchronizationContext);
        RegisterNotification(_InstallerChain, nameof(Installer));
        RegisterNotification(_InstallerCommandLineOptionsChain, nameof(InstallerCommandLineOptions));
        RegisterNotification(_UninstallerCommandLineOptionsChain, nameof(UninstallerCommandLineOptions));
        RegisterNotification(_DownloadLocationChain, nameof(DownloadLocation));
        RegisterNotification(_DeleteFilesAfterInstallationChain, nameof(DeleteFilesAfterInstallation));
        _Logger.LogTrace("Model is created");
    }

    protected override void OnDataChanged(IReadOnlyList<IDataDifferenceChainList> changes)
    {
        base.OnDataChanged(changes);
        // The child flag makes edits inside an entry, such as "Files.Files[0].Name", trigger a
        // resync, not only replacement of the list itself.
        if (CheckChain(changes, _FilesChain, true))
        {
            UpdateFiles();
        }
    }

    private void UpdateFiles()
    {
        _Logger.LogDebug("updating installation files");
        // The cast selects the overload that locks the collection around the update. A null file
        // list is treated as empty, which removes every child.
        UpdateModelList(
            (IThreadSafeObservableCollection<InstallationFileModel>)_Files,
            Data.Files.Files ?? new ListData<InstallationFilesDataFiles>(),
            () => new InstallationFileModel(_SettingsService, _WeakEventListenerService, _LoggerFactory),
            dataItem => new InstallationFileDataSet(dataItem, Data.Software, Data.Version, Data.Files.DownloadLocation),
            ((IModel)this).DataComparerFactory,
            (file, fileData) => file.Name.Equals(fileData.Name, StringComparison.InvariantCulture));
    }
}
