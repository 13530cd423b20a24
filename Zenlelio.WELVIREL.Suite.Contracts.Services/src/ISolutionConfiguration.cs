using System.ComponentModel;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// A solution configuration (template), which can be used to create multiple instances of a solution (limited ressources are assigned).
/// </summary>
public interface ISolutionConfiguration : IFavorite, INotifyPropertyChanged
{
    /// <summary>
    /// Gets the software apps.
    /// </summary>
    Task<IReadOnlyList<ISoftwareApp>> GetAppsAsync();

    /// <summary>
    /// The id of this configuration. It differs from SolutionId, which identifies the software.
    /// </summary>
    String Id { get; }

    /// <summary>
    /// The name shown to the user, passed as displayName when the configuration is created or
    /// updated.
    /// </summary>
    String DisplayName { get; }

    /// <summary>
    /// Gets the software licenses.
    /// </summary>
    IReadOnlyList<ISoftwareLicense> Licenses { get; }

    /// <summary>
    /// Gets the unique software id.
    /// </summary>
    String SolutionId { get; }

    /// <summary>
    /// Gets the software.
    /// </summary>
    ISoftware Software { get; }

    /// <summary>
    /// Gets a value indicating whether the configuration was added be a user (not precreated).
    /// </summary>
    Boolean IsFavorite { get; }

    /// <summary>
    /// Gets a value indicating whether the solution has app dongles.
    /// </summary>
    Boolean HasApps { get; }

    /// <summary>
    /// Gets a value indicating whether it has missing apps.
    /// </summary>
    Boolean HasMissingApps { get; }

    /// <summary>
    /// Gets the selected app IDs.
    /// </summary>
    IReadOnlyList<String> SelectedAppIds { get; }

    /// <summary>
    /// Gets the solution.
    /// </summary>
    ISolution GetSolution();

    /// <summary>
    /// Creates the start process, optionally for a project file.
    /// </summary>
    ISuiteProcess CreateStartProcess(String? projectPath = null);

    /// <summary>
    /// Determines whether this instance can create start process.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if this instance can create start process; otherwise, <c>false</c>.
    /// </returns>
    Boolean GetCanCreateStartProcess();

    /// <summary>
    /// Changes the favorite state.
    /// </summary>
    void ChangeFavorite(Boolean isFavorite);
}
