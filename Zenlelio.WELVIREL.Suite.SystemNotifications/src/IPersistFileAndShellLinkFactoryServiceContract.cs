/*
 * Factory contract for IPersistFileAndShellLink objects, plus ExplorerRefresh.
 */
namespace Zenlelio.WELVIREL.Suite.SystemNotifications;

internal interface IPersistFileAndShellLinkFactoryServiceContract
{
    IPersistFileAndShellLink Create();

    public void ExplorerRefresh();
}
