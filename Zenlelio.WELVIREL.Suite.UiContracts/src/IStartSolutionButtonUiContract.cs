namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (StartSolutionButtonViewModel).
    /// </summary>
    public interface IStartSolutionButtonUiContract : IStartButtonUiContract
    {
    }
}
