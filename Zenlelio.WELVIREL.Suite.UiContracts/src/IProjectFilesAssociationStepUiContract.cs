namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ProjectFilesAssociationStepViewModel).
    /// </summary>
    public interface IProjectFilesAssociationStepUiContract : IMainAreaItem, IStep
    {
        bool IsRefreshing { get; }

        IEnumerable<IProjectFileAssociationItemUiContract> Items { get; }
    }
}
