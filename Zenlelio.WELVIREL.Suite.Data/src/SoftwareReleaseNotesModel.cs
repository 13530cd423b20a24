/*
 * Opens the release notes of one software entry in the culture given at construction. Data.Url
 * maps culture names to a web address or a path. A web address goes straight to the application
 * launcher. Any other value is first fetched as raw bytes through the parent root, written under
 * the suite temp directory and then opened from there. _IsStored lets later calls reuse that copy
 * until the file disappears or a change on the Url chain clears the flag in OnDataChanged.
 */
using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;


namespace Zenlelio.WELVIREL.Suite.Data;

internal sealed class SoftwareReleaseNotesModel : BaseModel<DependenciesDataReleaseNotes>,
                                                  ISoftwareReleaseNotesExt
{
    /// <summary>
    /// Property chain of Url; OnDataChanged compares incoming changes against it to decide whether
    /// the local copy must be written again.
    /// </summary>
    private static readonly string _UrlChain = GetPropertyChain(x => x.Url);
    private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncherService;
    internal const string LOCAL_FOLDER = "ReleaseNotes";

    private readonly IDirectoryServiceContract _DirectoryService;
    private readonly IEnvironmentServiceContract _EnvironmentService;
    private readonly IFileServiceContract _FileService;
    private readonly ILogger<SoftwareReleaseNotesModel> _Logger;
    private readonly ISoftwareExt _ParentSoftware;
    /// <summary>
    /// True once the release notes bytes were written to the temp location; reset when the Url data
    /// changes.
    /// </summary>
    private bool _IsStored;


    public SoftwareReleaseNotesModel(ISoftwareExt parentSoftware,
                                     SuiteCulture culture,
                                     IDefaultApplicationLauncherServiceContract defaultApplicationLauncherService,
                                     IFileServiceContract fileService,
                                     IDirectoryServiceContract directoryService,
                                     IEnvironmentServiceContract environmentService,
                                     ILoggerFactory loggerFactory)
    {
        Culture = culture;
        _ParentSoftware =
            parentSoftware ?? throw new ArgumentNullException(nameof(parentSoftware));
        _DefaultApplicationLauncherService =
            defaultApplicationLauncherService ??
            throw new ArgumentNullException(nameof(defaultApplicationLauncherService));
        _FileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
        _DirectoryService =
            directoryService ?? throw new ArgumentNullException(nameof(directoryService));
        _EnvironmentService = environmentService ??
                              throw new ArgumentNullException(nameof(environmentService));
        _Logger = new Logger<SoftwareReleaseNotesModel>(loggerFactory ??
                                                        throw new ArgumentNullException(
                                                            nameof(loggerFactory)));

        _Logger.LogTrace("Model is created");
    }

    public SuiteCulture Culture { get; }

    /// <inheritdoc />
    public async Task<bool> OpenAsync()
    {
        try
        {
            // The key is the culture's string form; with no entry, url stays null and the blank
            // check below ends the call with false.
            Data.Url.TryGetValue(Culture.ToString(), out var url);

            _Logger.LogDebug("Try to open the release notes  {url}", url);

            if (string.IsNullOrWhiteSpace(url))
            {
                _Logger.LogWarning("No url for {culture} or fallback url available", Culture);

                return false;
            }

            if (!StartsWithHttp(url))
            {
                var remoteLocation = url;
                // Example: Name "Tool", Version 2.1 and url "docs/notes.pdf" give
                // SuiteTempDirectory/ReleaseNotes/Tool/2.1/notes.pdf, so each name and version
                // keep their own copy.
                var temporaryLocation = Path.Combine(_EnvironmentService.SuiteTempDirectory,
                                                     LOCAL_FOLDER,
                                                     _ParentSoftware.Name,
                                                     _ParentSoftware.Version.ToString(),
                                                     Path.GetFileName(url));

                // The copy is written again when this model has not stored it yet or the file has
                // been deleted since.
                if (!_IsStored || !_FileService.Exists(temporaryLocation))
                {
                    try
                    {
                        _DirectoryService.CreateDirectory(Path.GetDirectoryName(temporaryLocation)!);

                        // Bytes are requested by software name, major version, version and the
                        // original url value; an empty result returns false without opening
                        // anything.
                        var bytes = (await GetReleaseNotesBytesAsync(remoteLocation)
                                        .ConfigureAwait(false)).ToArray();

                        if (bytes.Length == 0)
                        {
                            _Logger.LogDebug("could not preserve release notes  {url}",
                                             temporaryLocation);

                            return false;
                        }

                        _FileService.WriteAllBytes(temporaryLocation, bytes);
                        _IsStored = true;

                        _Logger.LogDebug("Stored the release notes file {url}", temporaryLocation);
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        // After logging, control continues and the launcher is given the temporary
                        // location.
                        _Logger.LogDebug(ex,
                                         "User is not authorized to open the release notes  {url}",
                                         temporaryLocation);
                    }

                    _Logger.LogDebug("Release notes are stored locally : {url}", temporaryLocation);
                }


                url = temporaryLocation;
            }

            // The pattern matches http or https addresses and names ending in pdf, txt, md, rtf or
            // html. True is returned once the launcher call returns, and any exception from this
            // or the steps above is logged and turned into false.
            _DefaultApplicationLauncherService.OpenUrlOrLocalFile(url,
                                                                  "(^https?://)|(.(pdf|txt|md|rtf|html)$)");

            return true;
        }
        catch (Exception exception)
        {
            _Logger.LogError(exception, "Error opening release notes");

            return false;
        }
    }

    /// <inheritdoc />
    public bool GetIsAccessible()

    {
        // Only reports whether a non-blank entry exists for the culture; it does not check that
        // the address or file can be reached.
        Data.Url.TryGetValue(Culture.ToString(), out var url);

        _Logger.LogDebug("Check access to release notes {url}", url);

        if (string.IsNullOrWhiteSpace(url))
        {
            _Logger.LogDebug("release notes are empty");

            return false;
        }

        _Logger.LogDebug("release notes are defined {url}", url);

        return true;
    }

    private static bool StartsWithHttp(string urlOrPath)
    {
        return urlOrPath.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) ||
               urlOrPath.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase);
    }

    private async Task<IReadOnlyList<byte>> GetReleaseNotesBytesAsync(string url)
    {
        return await _ParentSoftware.ParentRoot.GetLocalReleaseNotesRawContentAsync(_ParentSoftware.Name,
                                                                                    _ParentSoftware
                                                                                       .MajorVersion,
                                                                                    _ParentSoftware
                                                                                       .Version
                                                                                       .ToString(),
                                                                                    url)
                                    .ConfigureAwait(false);
    }

    protected override void OnDataChanged(IReadOnlyList<IDataDifferenceChainList> changes)
    {
        base.OnDataChanged(changes);

        // A Url change invalidates the stored copy, so the next OpenAsync fetches and writes it
        // again.
        if (CheckChain(changes, _UrlChain, true))
        {
            _IsStored = false;
        }
    }
}
