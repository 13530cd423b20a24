namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    /// <summary>
    /// The modify step of an installed bundle; repair or uninstall is chosen in its custom area.
    /// </summary>
    public interface IModifyStepUiContract
    {
    }
}
