/*
 * Represents one installation file and derives where it lives on disk and at the update source.
 * The local and remote paths are built from the file data, the owning software's name and major
 * version, an optional download location, and two settings values. The paths are recomputed when
 * any data chain feeding them changes, or when a weak listener reports a change to UpdateSource or
 * DefaultSoftwareDownloadDirectory. Name and Hash are raised through the base class's registered
 * notifications.
 */
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Data;

internal class InstallationFileModel : BaseModel<InstallationFileDataSet>, IInstallationFileExt
{
    /// <summary>
    /// Chains are computed once per type in the static initializer; an expression the parser
    /// rejects would make the type fail to initialize.
    /// </summary>
    private static readonly string _NameChain = GetPropertyChain(x => x.File.Name);

    private static readonly string _HashChain = GetPropertyChain(x => x.File.Hash);

    private static readonly string _VersionChain = GetPropertyChain(x => x.Version);

    private static readonly string _DownloadLocationChain = GetPropertyChain(x => x.DownloadLocation);

    private static readonly string _SoftwareNameChain = GetPropertyChain(x => x.Software.Software.Name);

    private static readonly string _SoftwareMajorVersionChain = GetPropertyChain(x => x.Software.Software.MajorVersion);

    private readonly ISettingsServiceContract _SettingsService;

    private readonly ILogger _Logger;

    private readonly IUIWeakPropertyEventListeners _SettingsEventLister;

    public string Name => Data.File.Name;

    public string Hash => Data.File.Hash;

    public string LocalPath { get; private set; }

    public string RemotePath { get; private set; }

    public InstallationFileModel(ISettingsServiceContract settingsService, IUIWeakEventListenerService weakEventListenerService, ILoggerFactory loggerFactory)
    {
        _SettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
        ArgumentNullException.ThrowIfNull(weakEventListenerService);
        _Logger = new Logger<InstallationFileModel>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));
        // Name changes both raise Name here and trigger a path rebuild in OnDataChanged.
        RegisterNotification(_NameChain, nameof(Name));
        RegisterNotification(_HashChain, nameof(Hash));
        // The listener is held in a field so its PropertyChanged handler stays attached for the
        // model's lifetime.
        _SettingsEventLister = weakEventListenerService.CreateWeakPropertyEventListeners();
        _SettingsEventLister.Register(
            [
                _SettingsService
            ],
            nameof(ISettingsServiceContract.UpdateSource),
            nameof(ISettingsServiceContract.DefaultSoftwareDownloadDirectory));
        // Both settings feed the path computation, so either change rebuilds the paths using the
        // current Data.
        _SettingsEventLister.PropertyChanged += (_, _) => UpdatePaths();
        _Logger.LogTrace("Model is created");
    }

    protected override void OnDataChanged(IReadOnlyList<IDataDifferenceChainList> changes)
    {
        base.OnDataChanged(changes);
        // Hash is not part of the paths, so only these five chains trigger a rebuild.
        if (CheckChain(changes, _NameChain) || CheckChain(changes, _VersionChain) || CheckChain(changes, _DownloadLocationChain) || CheckChain(changes, _SoftwareNameChain) || CheckChain(changes, _SoftwareMajorVersionChain))
        {
            UpdatePaths();
        }
    }

    private void UpdatePaths()
    {
        string remoteParentDir;
        if (Data.File.IsLegacyThirdPartyDriver)
        {
            // Legacy third-party files come from a fixed "3rdparty" folder and go into
            // "update-3rdparty" under the application directory, ignoring DownloadLocation.
            remoteParentDir = System.IO.Path.Combine(_SettingsService.UpdateSource, "3rdparty");
            LocalPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(Common.EnvironmentPaths.DalnetroSuiteAppDirectory, "update-3rdparty", Name));
        }
        else
        {
            // Legacy software sits directly under its major version. Other software uses
            // Suite/Name/MajorVersion/Version, for example Suite/App/2/1.0. A null Version becomes
            // an empty segment, which Path.Combine skips.
            remoteParentDir = Data.File.IsLegacySoftware ? System.IO.Path.Combine(_SettingsService.UpdateSource, Data.Software.Software.MajorVersion) : System.IO.Path.Combine(_SettingsService.UpdateSource, @"Suite", Data.Software.Software.Name, Data.Software.Software.MajorVersion, Data.Version ?? "");
            // A non-empty DownloadLocation replaces the default directory entirely. Environment
            // variables such as %TEMP% are expanded on the local path only.
            var parentDir = Environment.ExpandEnvironmentVariables(!string.IsNullOrEmpty(Data.DownloadLocation) ? Data.DownloadLocation : System.IO.Path.Combine(_SettingsService.DefaultSoftwareDownloadDirectory, Data.Software.Software.Name, Data.Version ?? ""));
            LocalPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(parentDir, Name));
        }

        var remotePath = System.IO.Path.Combine(remoteParentDir, Name);
        if (!System.IO.Path.IsPathFullyQualified(remotePath))
        {
            remotePath = remotePath.Replace("\\", "/", StringComparison.InvariantCulture);
        }

        RemotePath = remotePath;
        _Logger.LogDebug("Paths are updated to {local}, {remote}", LocalPath, RemotePath);
        // Both events are raised on every rebuild, even if the values did not change; while the
        // model is locked they are deferred.
        OnPropertyChanged(nameof(LocalPath));
        OnPropertyChanged(nameof(RemotePath));
    }
}
