namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (DialogSolutionItemViewModel).
    /// </summary>
    public interface IDialogSolutionItemUiContract : IHeadered
    {
        string GeneratedId { get; }

        string Id { get; }

        string? LicenseName { get; }

        string? LicenseDescription { get; }

        bool IsSelected { get; set; }

        bool IsRefreshingLicense { get; }

        Task StartProject(string projectFile);
    }
}
