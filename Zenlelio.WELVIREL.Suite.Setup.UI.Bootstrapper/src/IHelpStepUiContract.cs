namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    /// <summary>
    /// The help step, shown alone when setup is started with the help action.
    /// </summary>
    public interface IHelpStepUiContract
    {
    }
}
