using System.ComponentModel;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Defines the available solution types.
/// </summary>
public enum SolutionType
{
    Product,
    Tool,
    Unknown,
    Native = Product,
    Solution = Product,
    SolutionProduct = Product,
    Standard = Product
}

/// <summary>
/// Providing basic properties of a solution in relations to software.
/// </summary>
public interface ISolution : ISoftwareItemName, INotifyPropertyChanged, IFavorite
{
    /// <summary>
    /// Generates an unique id.
    /// </summary>
    String GenerateUniqueId();

    /// <summary>
    /// Creates the start process, optionally for a project file.
    /// </summary>
    ISuiteProcess CreateStartProcess(String? projectPath = null);

    /// <summary>
    /// Determines whether this instance can create start process.
    /// </summary>
    Boolean GetCanCreateStartProcess();

    /// <summary>
    /// Gets the store id for a license type.
    /// </summary>
    String GetStoreId(SolutionLicenseType licenseType);

    /// <summary>
    /// Changes the favorite state.
    /// </summary>
    void ChangeFavorite(Boolean isFavorite);

    /// <summary>
    /// Product and Tool are the only solution kinds.
    /// </summary>
    SolutionType Type { get; }

    /// <summary>
    /// The id of the solution.
    /// </summary>
    String Id { get; }

    /// <summary>
    /// Gets the icon.
    /// </summary>
    Enum Icon { get; }

    /// <summary>
    /// Gets a value indicating whether the solution adds itself to favorite projects.
    /// </summary>
    Boolean AddToFavoritesAutomatically { get; }

    /// <summary>
    /// Gets a value indicating if the solution is shown in the available applications.
    /// </summary>
    Boolean ShowInAvailableApplications { get; }

    /// <summary>
    /// Gets the news URL for the solution to show on start screens.
    /// </summary>
    /// <remarks>
    /// This property is not initialized by the XML import.
    /// </remarks>
    String NewsUrl { get; }

    /// <summary>
    /// Gets the configuration template.
    /// </summary>
    /// <remarks>
    /// This property is not initialized by the XML import.
    /// </remarks>
    ISolutionConfigurationTemplate ConfigurationTemplate { get; }

    /// <summary>
    /// Gets a value indicating whether the product is related to pro functionalities.
    /// </summary>
    Boolean IsProFunctionality { get; }

    /// <summary>
    /// Gets a value indicating whether is trial or pro functionality.
    /// </summary>
    Boolean IsTrialOrProFunctionality { get; }

    /// <summary>
    /// Gets the software.
    /// </summary>
    ISoftware Software { get; }

    /// <summary>
    /// Gets a value indicating whether to hide the product if the executable is not found.
    /// </summary>
    Boolean HideProductIfExecutableIsNotFound { get; }

    /// <summary>
    /// The license variants of this solution. HighestAvailableLicenseVariant is null when no
    /// variant is available, so check it before use.
    /// </summary>
    IReadOnlyList<ISolutionLicenseVariant> LicenseVariants { get; }

    ISolutionLicenseVariant? HighestAvailableLicenseVariant { get; }

    /// <summary>
    /// Gets a value indicating whether the solution is a favorite (user configuration).
    /// </summary>
    Boolean IsFavorite { get; }

    /// <summary>
    /// Gets the path to the executable.
    /// </summary>
    String PathToExecutable { get; }

    /// <summary>
    /// Gets the file extensions that a project file must have to be handled by the configuration.
    /// </summary>
    IReadOnlyList<String> ProjectExtensions { get; }
}
