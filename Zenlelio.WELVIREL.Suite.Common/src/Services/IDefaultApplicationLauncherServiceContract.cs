namespace Zenlelio.WELVIREL.Suite.Common.Services;

public interface IDefaultApplicationLauncherServiceContract
{
    /// <summary>
    /// Opens the Windows explorer with the target directory or file.
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    bool OpenWindowsExplorer(string target);
    
    /// <summary>
    /// Opens the url in the default browser.
    /// </summary>
    /// <param name="url"></param>
    /// <param name="validateRegex"></param>
    /// <returns></returns>
    bool OpenUrlInDefaultBrowser(string url, string validateRegex = null);

    /// <summary>
    /// Opens the file in the default application.
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="validateRegex"></param>
    /// <returns></returns>
    bool OpenFileInDefaultApplication(string filePath, string validateRegex);

    /// <summary>
    /// Takes either a URL or a local path. Unlike OpenUrlInDefaultBrowser, validateRegex has no
    /// default here. RegexValidationConstants.URL_OR_COMMON_DOCUMENT_FILE_REGEX accepts both an
    /// http(s) prefix and common document endings.
    /// </summary>
    bool OpenUrlOrLocalFile(string urlOrPath, string validateRegex);
    
    /// <summary>
    /// Opens offline html page using ZQS Webview
    /// </summary>
    /// <param name="localPath"></param>
    /// <returns></returns>
    bool OpenOfflineHtmlPage(string localPath);
}   
