using Microsoft.Extensions.Logging;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Runtime.Versioning;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.SystemNotifications;

/// <summary>
/// Creates shell shortcuts through the shell link COM objects; a failure is logged and reported
/// as false.
/// </summary>
[SupportedOSPlatform("windows")]
[Export(typeof(IComInteropServiceContract))]
internal class ComInteropService : IComInteropServiceContract
{
    private readonly IPersistFileAndShellLinkFactoryServiceContract _PersistFileAndShellLinkFactoryService;
    private readonly ILogger<ComInteropService> _Logger;

    [ImportingConstructor]
    public ComInteropService([Import] IPersistFileAndShellLinkFactoryServiceContract persistFileAndShellLinkFactoryService, [Import] ILoggerFactory loggerFactory)
    {
        _PersistFileAndShellLinkFactoryService = persistFileAndShellLinkFactoryService;
        _Logger = new Logger<ComInteropService>(loggerFactory);
    }

    public bool CreateShortcut(string shortcutPath, string targetPath, string arguments = null, string iconPath = null, int iconIndex = 0)
    {
        try
        {
            IPersistFileAndShellLink link = _PersistFileAndShellLinkFactoryService.Create();
            link.SetPath(targetPath);
            link.SetWorkingDirectory(Path.GetDirectoryName(targetPath));
            if (arguments != null)
            {
                link.SetArguments(arguments);
            }
            if (iconPath != null)
            {
                link.SetIconLocation(iconPath, iconIndex);
            }
            link.Save(shortcutPath, true);
            _PersistFileAndShellLinkFactoryService.ExplorerRefresh();
            return true;
        }
        catch (Exception e)
        {
            _Logger.LogError(e, "Shortcut '{shortcutPath}' to '{targetPath}' could not be created", shortcutPath, targetPath);
            return false;
        }
    }
}
