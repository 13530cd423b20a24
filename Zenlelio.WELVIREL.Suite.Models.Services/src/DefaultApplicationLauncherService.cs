/*
 * Starts explorer.exe through the injected process service to browse a folder, to highlight a
 * file, or to hand a URL or file URI to the shell. The URL and file methods first check their
 * input against a regex and require it to parse as an absolute URI. Local files must also exist.
 * These checks all lead to OpenDefaultApplication. OpenUrlOrLocalFile picks the browser route or
 * the file route depending on whether the parsed URI is a file URI. Problems come back as false,
 * except that the methods calling ThrowIfNull throw ArgumentNullException for null arguments.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

[Export(typeof(IDefaultApplicationLauncherServiceContract))]
internal class DefaultApplicationLauncherService : IDefaultApplicationLauncherServiceContract
{
    private readonly IProcessServiceContract _ProcessService;
    private readonly IFileServiceContract _FileService;
    private readonly ILogger<DefaultApplicationLauncherService> _Logger;

    [ImportingConstructor]
    public DefaultApplicationLauncherService(
        [Import] IProcessServiceContract processService,
        [Import] IFileServiceContract fileService,
        [Import] ILoggerFactory loggerFactory)
    {
        _ProcessService = processService;
        _FileService = fileService;
        _Logger = new Logger<DefaultApplicationLauncherService>(loggerFactory);
    }

    /// <summary>
    /// Returns what StartValidated reports. A missing target makes File.GetAttributes throw, and
    /// that exception is caught, logged and turned into false.
    /// </summary>
    public bool OpenWindowsExplorer(string target)
    {
        try
        {
            _Logger.LogDebug("Opening windows explorer ");

            if (string.IsNullOrEmpty(target))
            {
                // With no target, a plain Explorer window opens.
                return _ProcessService.Create("explorer.exe").StartValidated();
            }

            var attributes = File.GetAttributes(target);

            if (attributes.HasFlag(FileAttributes.Directory))
            {
                return _ProcessService.Create(new ProcessStartInfo("explorer.exe", $"\"{target}\"")).StartValidated();
            }

            // For a file, /select opens the containing folder with that file highlighted. The
            // quotes keep a path with spaces together as one argument.
            var param = $"/select, \"{target}\"";
            
            return _ProcessService.Create(new ProcessStartInfo("explorer.exe", param)).StartValidated();
        }
        catch (Exception e)
        {
            _Logger.LogError(e, "Failed to start process or detect type of target path at {target}", target);
            return false;
        }
    }

    /// <summary>
    /// Opens the given url in the default browser
    /// </summary>
    /// <param name="url">The url to open</param>
    /// <param name="validateRegex">Regex to check if a url is a web page</param>
    public bool OpenUrlInDefaultBrowser(string url, string validateRegex = null)
    {
        if (string.IsNullOrWhiteSpace(url))
            return false;

        if (validateRegex == null)
            validateRegex = @"^https?://";

        if (!Regex.IsMatch(url, validateRegex, RegexOptions.IgnoreCase))
        {
            _Logger.LogError("Opening url in default browser {urlOrPath} failed because didn't match {validateRegex}", url, validateRegex);
            return false;
        }

        // The regex only checks a prefix, so the whole string must still parse as an absolute URI.
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uriResult))
        {
            _Logger.LogError("Opening url in default browser {urlOrPath} failed because parsing into uri failed", url);
            return false;
        }

        return OpenDefaultApplication(uriResult);
    }

    /// <summary>
    /// Open the file in default application
    /// </summary>
    /// <param name="filePath">What file to open</param>
    /// <param name="validateRegex">Regex to check if file is the right file-type</param>
    public bool OpenFileInDefaultApplication(string filePath, string validateRegex)
    {

        ArgumentNullException.ThrowIfNull(filePath);
        ArgumentNullException.ThrowIfNull(validateRegex);

        if (!Regex.IsMatch(filePath, validateRegex, RegexOptions.IgnoreCase))
        {
            _Logger.LogError("Opening file in default application {filePath} failed because didn't match {validateRegex}", filePath, validateRegex);
            return false;
        }

        // An absolute Windows path such as C:\docs\a.html parses as a file URI. Relative paths
        // fail this check, so they return false.
        if (!Uri.TryCreate(filePath, UriKind.Absolute, out var uriResult))
        {
            _Logger.LogError("Opening url in default application {filePath} failed because parsing into uri failed", filePath);
            return false;
        }

        // Existence is checked on the original path string, not on the parsed URI.
        if (!_FileService.Exists(filePath))
        {
            _Logger.LogError("Opening file in default application {filePath} failed because file doesn't exist", filePath);
            return false;
        }

        return OpenDefaultApplication(uriResult);
    }

    /// <summary>
    /// Opens the specified url or local file in default application
    /// </summary>
    /// <param name="urlOrPath">The url or local file path to open</param>
    /// <param name="validateRegex">Regex to check if file is the right file-type</param>
    public bool OpenUrlOrLocalFile(string urlOrPath, string validateRegex)
    {

        ArgumentNullException.ThrowIfNull(urlOrPath);
        ArgumentNullException.ThrowIfNull(validateRegex);

        // Parsing decides the route. A file URI goes through the file checks, and anything else
        // goes through the browser checks with the same regex.
        if (!Uri.TryCreate(urlOrPath, UriKind.Absolute, out var uriResult))
        {
            _Logger.LogError("Opening url or file {urlOrPath} failed because parsing into uri failed", urlOrPath);
            return false;
        }

        if (!uriResult.IsFile)
            return OpenUrlInDefaultBrowser(urlOrPath, validateRegex);

        return OpenFileInDefaultApplication(urlOrPath, validateRegex);
    }

    /// <summary>
    /// Tries to open the given html file in the default browser
    /// </summary>
    public bool OpenOfflineHtmlPage(string localPath)
    {
        // The pattern is matched case-insensitively, so a.HTML is accepted and a.htm is not. A
        // null path throws ArgumentNullException.
        return OpenFileInDefaultApplication(localPath, @"\.html$");
    }

    private bool OpenDefaultApplication(Uri uri)
    {
        _Logger.LogInformation("Opening default application for {urlOrPath}", uri.AbsoluteUri);

        return _ProcessService
            .Create(new ProcessStartInfo("explorer.exe", $"\"{uri.AbsoluteUri}\""))
            .StartValidated();
    }
}
