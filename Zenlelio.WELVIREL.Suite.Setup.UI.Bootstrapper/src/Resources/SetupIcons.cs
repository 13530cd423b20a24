/*
 * Names the icons the setup UI uses, with AppIcon at zero.
 */
namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper.Resources
{
    public enum SetupIcons
    {
        AppIcon = 0,
        ZenlelioLogo,
        UacShield
    }
}
