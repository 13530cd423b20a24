namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (LoginStepViewModel).
    /// </summary>
    public interface ILoginStepUiContract : ICompositeStep
    {
        string UserName { get; }
    }
}
