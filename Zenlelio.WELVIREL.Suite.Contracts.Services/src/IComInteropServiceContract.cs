/*
 * Creates a shortcut file that points at a target, optionally with arguments and an icon.
 */
namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

public interface IComInteropServiceContract
{
    bool CreateShortcut(string shortcutPath, string targetPath, string arguments = null, string iconPath = null, int iconIndex = 0);
}
