namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (FavoriteStepViewModel).
    /// </summary>
    public interface IFavoriteStepUiContract : IMainAreaItem, IStep
    {
        string Id { get; }

        ISolutionUiContract SolutionItem { get; }
    }
}
