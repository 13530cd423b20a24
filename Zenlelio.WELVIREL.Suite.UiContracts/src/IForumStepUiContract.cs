namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ForumStepViewModel).
    /// </summary>
    public interface IForumStepUiContract : IStep
    {
    }
}
