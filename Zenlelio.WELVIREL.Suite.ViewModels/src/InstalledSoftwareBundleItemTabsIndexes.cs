/*
 * Defines six named, consecutive tab indexes, zero through five, for an installed software bundle
 * item view.
 */
namespace Zenlelio.WELVIREL.Suite.ViewModels;

internal static class InstalledSoftwareBundleItemTabsIndexes
{
    public const int  PRODUCT_TAB_INDEX = 0;
    public const int  APPS_TAB_INDEX = 1;
    public const int  CONFIGURATIONS_TAB_INDEX = 2;
    public const int  DRIVERS_TAB_INDEX = 3;
    public const int  TOOLS_TAB_INDEX = 4;
    public const int  MAINTENANCE_TAB_INDEX = 5;
}
