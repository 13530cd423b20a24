/*
 * Declares one app tile for its view: identity, description and version, the solutions it belongs
 * to with their icons, whether all required licenses are available and the names of missing ones,
 * and a command that opens its content page.
 */
namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (AppItemViewModel).
    /// </summary>
    public interface ISoftwareAppUiContract : IHeadered
    {
        string Id { get; }

        string Name { get; }

        string Description { get; }

        string Version { get; }

        bool HasDocuments { get; }

        string SolutionNames { get; }

        global::System.Collections.Generic.IEnumerable<global::System.Enum> SolutionIcons { get; }

        bool AllRequiredLicensesAvailable { get; }

        string MissingLicensesNames { get; }

        global::System.Windows.Input.ICommand OpenAppContentPageCommand { get; }

        string AdditionalInformation { get; }
    }
}
