namespace Zenlelio.WELVIREL.Suite.Resources;

/// <summary>
/// Keys of texts the data models localize for every culture, e.g. the name of the default licence
/// category of a software.
/// </summary>
public static class ResourcesLocalizationKeyConstants
{
    public const LocalizationKey APPLICATION_LICENSE_CATEGORY_COMMON = LocalizationKey.APPLICATION_LICENSE_CATEGORY_COMMON;
}
