namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (SoftwareStoreStepViewModel).
    /// </summary>
    public interface ISoftwareStoreStepUiContract : IMainAreaItem, ISsoStep
    {
    }
}
