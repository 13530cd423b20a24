namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (TrainingStepViewModel).
    /// </summary>
    public interface ITrainingStepUiContract : IStep
    {
    }
}
