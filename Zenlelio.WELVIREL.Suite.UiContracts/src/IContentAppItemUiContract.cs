/*
 * Lays out the detail view of a content app: descriptive strings, read-only observable lists of
 * its documents, solution names and required licenses, commands to close the view and refresh
 * licenses, an IsRefreshing flag and an Id.
 */
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ContentAppItemViewModel).
    /// </summary>
    public interface IContentAppItemUiContract : ISolutionUiContract
    {
        string Author { get; }

        string Version { get; }

        string Description { get; }

        string AdditionalInformation { get; }

        /// <summary>
        /// Each document entry has its own name, tooltip, open command and initialization flag, as
        /// IContentAppDocumentsUiContract declares.
        /// </summary>
        IReadOnlyObservableCollection<IContentAppDocumentsUiContract> Documents { get; }

        IReadOnlyObservableCollection<string> SolutionNames { get; }

        IReadOnlyObservableCollection<IContentAppRequiredLicenseUiContract> RequiredAppLicenses { get; }

        ICommand CloseCommand { get; }

        ICommand RefreshLicensesCommand { get; }

        bool IsRefreshing { get; }

        string Id { get; }
    }
}
