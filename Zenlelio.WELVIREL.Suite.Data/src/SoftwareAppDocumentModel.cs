/*
 * Models one document attached to a software app and opens it with the system's default
 * application. The content is either Base64 file data or a URL or path used as is. OpenAsync
 * decodes Base64 content into a file under the suite temp directory, laid out by app id and
 * version, and passes the file or the raw content to the launcher. OnDataChanged watches data
 * changes: a new Content forces the file to be written again on the next open, and a new Language
 * updates Culture.
 */
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.IO;
using System.Runtime;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data;

internal sealed class SoftwareAppDocumentModel : BaseModel<SoftwareAppDataDocument>, ISoftwareAppDocument
{
    /// <summary>
    /// Property chains are computed once per type and matched against change lists in OnDataChanged
    /// and the registrations in the constructor.
    /// </summary>
    private static readonly string _NameChain = GetPropertyChain(x => x.Name);
    private static readonly string _TypeChain = GetPropertyChain(x => x.Type);
    private static readonly string _LanguageChain = GetPropertyChain(x => x.Language);
    private static readonly string _ContentChain = GetPropertyChain(x => x.Content);

    internal const string LOCAL_FOLDER = "AddDocuments";

    private readonly ISoftwareApp _ParentApp;
    private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncherService;
    private readonly IFileServiceContract _FileService;
    private readonly IDirectoryServiceContract _DirectoryService;
    private readonly IEnvironmentServiceContract _EnvironmentService;
    private readonly ILogger<SoftwareAppDocumentModel> _Logger;

    /// <summary>
    /// Tracks whether the current Content has been written to disk by this instance; OnDataChanged
    /// resets it when Content changes.
    /// </summary>
    private bool _IsStored;

    public SoftwareAppDocumentModel(
        ISoftwareApp parentApp,
        IDefaultApplicationLauncherServiceContract defaultApplicationLauncherService,
        IFileServiceContract fileService,
        IDirectoryServiceContract directoryService,
        IEnvironmentServiceContract environmentService,
        ILoggerFactory loggerFactory)
    {
        _ParentApp = parentApp ?? throw new ArgumentNullException("parentApp");
        _DefaultApplicationLauncherService = defaultApplicationLauncherService ?? throw new ArgumentNullException("defaultApplicationLauncherService");
        _FileService = fileService ?? throw new ArgumentNullException("fileService");
        _DirectoryService = directoryService ?? throw new ArgumentNullException("directoryService");
        _EnvironmentService = environmentService ?? throw new ArgumentNullException("environmentService");
        _Logger = new Logger<SoftwareAppDocumentModel>(loggerFactory ?? throw new ArgumentNullException("loggerFactory"));

        // Name and Type changes are forwarded through registration, while Content and Language
        // need extra work and are handled in OnDataChanged.
        RegisterNotification(_NameChain, nameof(Name));
        RegisterNotification(_TypeChain, nameof(Type));

        _Logger.LogTrace("Model is created");
    }

    public Task<bool> OpenAsync()
    {
        try
        {
            _Logger.LogDebug("Try to open document  {name}", Name);

            if (string.IsNullOrWhiteSpace(Data.Content))
            {
                _Logger.LogWarning("No content available");
                return Task.FromResult(false);
            }

            string resource;

            // Base64 content is treated as embedded file bytes; anything else is handed to the
            // launcher unchanged as a URL or path.
            if (Base64.IsValid(Data.Content.AsSpan()))
            {
                var documentFolder = Path.GetFullPath(Path.Combine(_EnvironmentService.SuiteTempDirectory, LOCAL_FOLDER));
                // The file lands at temp/AddDocuments/appId/version/Name.Type, so Name "guide"
                // with Type "pdf" becomes guide.pdf in that app's version folder.
                var localFile = Path.Combine([_EnvironmentService.SuiteTempDirectory, LOCAL_FOLDER, _ParentApp.Id, _ParentApp.Version.ToString(), Name + "." + Type]);

                // Segments such as ".." in the name, type, id or version could lead outside the
                // document folder, so such paths are refused before anything is written.
                if (!IsInsideFolder(documentFolder, localFile))
                {
                    _Logger.LogWarning("App document {documentName} resolves outside of the document folder", Name);
                    return Task.FromResult(false);
                }

                //Write local file
                if (_IsStored == false || _FileService.Exists(localFile) == false)
                {
                    try
                    {
                        _DirectoryService.CreateDirectory(Path.GetDirectoryName(localFile));

                        var bytes = Convert.FromBase64String(Data.Content);

                        // Content that decodes to no bytes returns false without creating a file.
                        if (bytes.Length == 0)
                        {
                            _Logger.LogDebug("Could not preserve app document {appName} {documentName}", _ParentApp.DisplayName[SuiteCulture.en], Name);
                            return Task.FromResult(false);
                        }

                        _FileService.WriteAllBytes(localFile, bytes);
                        _IsStored = true;
                        _Logger.LogDebug("Stored app document {appName} {documentName} in file {file}", _ParentApp.DisplayName[SuiteCulture.en], Name, localFile);
                    }
                    catch (UnauthorizedAccessException uae)
                    {
                        _Logger.LogDebug(uae, "User is not authorized to temporarily store the document {file}", localFile);
                    }
                }

                resource = localFile;
            }
            else
                resource = Data.Content;

            //Open file or url
            var opened = _DefaultApplicationLauncherService.OpenUrlOrLocalFile(resource, @"(^https?://)|(.(pdf|txt|md|rtf|html)$)");
            return Task.FromResult(opened);
        }
        catch (Exception e)
        {
            _Logger.LogError(e, "Error by opening app document {appName} {documentName}", _ParentApp.DisplayName[SuiteCulture.en], Name);
            return Task.FromResult(false);
        }
    }

    /// <summary>
    /// The separator is appended so that a sibling such as "AddDocumentsOld" does not pass the
    /// prefix test. The comparison is ordinal, so it is case-sensitive.
    /// </summary>
    private static bool IsInsideFolder(string folder, string path)
    {
        var prefix = Path.EndsInDirectorySeparator(folder) ? folder : folder + Path.DirectorySeparatorChar;
        return Path.GetFullPath(path).StartsWith(prefix, StringComparison.Ordinal);
    }

    /// <summary>
    /// Only checks that content is present; it does not check that the file or URL can actually be
    /// reached.
    /// </summary>
    public bool GetIsAccessible()
    {
        //Check if there is content
        if (string.IsNullOrWhiteSpace(Data.Content))
        {
            _Logger.LogDebug("Content is empty");
            return false;
        }

        _Logger.LogDebug("Content is defined");
        return true;
    }

    protected override void OnDataChanged(IReadOnlyList<IDataDifferenceChainList> changes)
    {
        base.OnDataChanged(changes);

        if (CheckChain(changes, _ContentChain))
        {
            _IsStored = false;
            OnPropertyChanged(nameof(Content));
        }

        if (CheckChain(changes, _LanguageChain))
        {
            // Parsing ignores case, so "EN" gives en. An unknown or empty language also falls back
            // to en.
            Culture = Enum.TryParse<SuiteCulture>(Data.Language, true, out var culture) ? culture : SuiteCulture.en;
            OnPropertyChanged(nameof(Culture));
        }
    }

    public string Name { get => Data.Name; }

    public string Type { get => Data.Type; }

    /// <summary>
    /// Keeps its default value until a Language change reaches OnDataChanged.
    /// </summary>
    public SuiteCulture Culture { get; private set; }

    internal string Content { get => Data.Content; }
}
