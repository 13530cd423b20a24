namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (TechGuideStepViewModel).
    /// </summary>
    public interface ITechGuideStepUiContract : IMainAreaItem, ISsoStep
    {
    }
}
