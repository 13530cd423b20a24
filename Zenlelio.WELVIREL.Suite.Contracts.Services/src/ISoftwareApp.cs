using System.ComponentModel;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Represents a software app that can be installed a launched on solutions.
/// </summary>
public interface ISoftwareApp : INotifyPropertyChanged
{
    /// <summary>
    /// Checks if the software dongle must be installed for a specific solution.
    /// </summary>
    /// <param name="solution">The solution.</param>
    /// <returns>
    ///   <c>true</c> if the software dongle must be installed; otherwise, <c>false</c>.
    /// </returns>
    Boolean GetIsActiveForSolution(ISolution solution);

    /// <summary>
    /// Checks if the software dongle must be installed for a specific configuration.
    /// </summary>
    /// <param name="configuration">The configuration.</param>
    /// <returns>
    ///   <c>true</c> if the software dongle must be installed; otherwise, <c>false</c>.
    /// </returns>
    Boolean GetIsActiveForConfiguration(ISolutionConfiguration configuration);

    /// <summary>
    /// Gets the minimal software version required.
    /// </summary>
    String MinimalSoftwareMajorVersion { get; }

    /// <summary>
    /// The app id used by SelectedAppIds and by the appIds passed when creating or updating a
    /// configuration.
    /// </summary>
    String Id { get; }
    Version Version { get; }
    String Author { get; }
    /// <summary>
    /// Localized texts keyed by culture. A culture can be missing, so use TryGetValue rather than
    /// the indexer.
    /// </summary>
    IReadOnlyDictionary<SuiteCulture, String> DisplayName { get; }
    IReadOnlyDictionary<SuiteCulture, String> Description { get; }

    /// <summary>
    /// The software this app belongs to; it is a list, so an app can belong to more than one.
    /// </summary>
    IReadOnlyList<ISoftware> SoftwareList { get; }

    /// <summary>
    /// Typed as Enum so any icon enumeration fits; cast to the concrete type before use.
    /// </summary>
    Enum Icon { get; }

    Common.Helpers.IReadOnlyObservableCollection<ISoftwareAppDocument> Documents { get; }

    /// <summary>
    /// Gets the required licenses.
    /// </summary>
    IReadOnlyList<IBaseLicense> RequiredAppLicenses { get; }

    /// <summary>
    /// Gets the license text message.
    /// </summary>
    IReadOnlyDictionary<SuiteCulture, String> Message { get; }

    /// <summary>
    /// Gets a value indicating whether all the required licenses are available.
    /// </summary>
    Boolean AllRequiredLicensesAvailable { get; }

    Boolean InvalidateSolutionsAndConfigurations { get; }
}
