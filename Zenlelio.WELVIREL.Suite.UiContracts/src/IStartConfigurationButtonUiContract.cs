namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (StartConfigurationButtonViewModel).
    /// </summary>
    public interface IStartConfigurationButtonUiContract : IStartButtonUiContract
    {
    }
}
