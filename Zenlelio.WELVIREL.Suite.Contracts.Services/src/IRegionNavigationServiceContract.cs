/*
 * Activates a navigation target, either by path or by software name and major version.
 */
namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

public interface IRegionNavigationServiceContract
{
    Task ActivateAsync(String path);
    Task ActivateSpecificAvailableSoftwareAsync(String softwareName, String softwareMajorVersion);
}
