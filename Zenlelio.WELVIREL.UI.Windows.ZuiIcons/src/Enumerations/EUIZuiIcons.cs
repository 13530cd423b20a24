/*
 * Lists the Zui icons that can be picked by enum value; members take default numbers in declared
 * order, ContactCard 0 through budicon_system_show_24 19, so inserting one shifts every later
 * value.
 */
namespace Zenlelio.WELVIREL.UI.ZuiIcons.Enumerations
{
    /// <summary>
    /// Icons of the Zui icon set, bound through <see cref="Windows.ZuiIcons.UIIconBindingAsEUIZuiIcons"/>.
    /// </summary>
    public enum EUIZuiIcons
    {
        ContactCard,
        EditFile,
        GeneralLicenses,
        IconsZenlelioInformation,
        InstallSoftware,
        Licence,
        LicenseKey,
        Link,
        Menu_SoftwareStore,
        PenDocument,
        QUESTIONSVIEW,
        Settings,
        SuppFill,
        Trash,
        UserCheck,
        UserCircle2,
        Warning,
        ZenlelioCrossingArrows,
        budicon_main_manage_license_24,
        budicon_system_show_24
    }
}
