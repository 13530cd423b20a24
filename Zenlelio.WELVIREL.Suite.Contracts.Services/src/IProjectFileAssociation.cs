using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Represents an association between a project file and a specific software product and configuration.
/// </summary>
/// <remarks>Implementations of this interface provide information about the relationship between a project file,
/// the software product it belongs to, and the configuration associated with that project. This is typically used to
/// facilitate integration between project files and external tools, such as development environments or build systems,
/// by providing metadata about the product and configuration for each project file.</remarks>
public interface IProjectFileAssociation : INotifyPropertyChanged
{
    /// <summary>
    /// Retrieves the product and configuration best matching to the association.
    /// </summary>
    /// <returns>The combination of product and configuration.</returns>
    (bool isProductAvailable, ISolution? solution, ISolutionConfiguration? configuration) GetProductOrConfiguration();

    /// <summary>
    /// Gets a formatted string representing the software name and its installed version details for display purposes.
    /// </summary>
    /// <returns>A formatted string containing the software name and version information, which can be displayed to the user.</returns>
    string GetDisplayMajorVersion();

    /// <summary>
    /// Removes this association; the Boolean result reports the outcome, so callers should check it
    /// rather than assume the entry is gone from ProjectFileAssociationList.
    /// </summary>
    Task<bool> DeleteAsync();

    /// <summary>
    /// Opens the project file; the Boolean result reports the outcome. IsProjectFileAvailable and
    /// IsProductAvailable describe whether there is a file and a product to open.
    /// </summary>
    bool Open();

    /// <summary>
    /// Edits the associated configuration or product. CanEdit states whether editing is allowed, so
    /// check it before calling this.
    /// </summary>
    bool Edit();

    /// <summary>
    /// Gets the name of the software product associated with this project.
    /// </summary>
    string SoftwareName { get; }

    /// <summary>
    /// Gets the display name of the installed software version to be shown to the user.
    /// </summary>
    string MajorVersion { get; }

    /// <summary>
    /// Gets the unique identifier for the software product associated with this project.
    /// </summary>
    string Id { get; }

    /// <summary>
    /// Gets the file system path to the project file.
    /// </summary>
    string ProjectFile { get; }

    /// <summary>
    /// A value indicating whether the associated file is available.
    /// </summary>
    bool IsProjectFileAvailable { get; }

    /// <summary>
    /// A value indicating whether the associated product is available.
    /// </summary>
    bool IsProductAvailable { get; }

    /// <summary>
    /// Gets the creation date and time of the item or configuration.
    /// </summary>
    DateTime CreationDate { get; }

    /// <summary>
    /// Gets the display name associated with the configuration
    /// </summary>
    /// <remarks>
    /// The display name is typically a user-friendly string that represents the configuration,
    /// such as a descriptive label formatted for presentation in a user interface.
    /// </remarks>
    string DisplayName { get; }

    /// <summary>
    /// A value indicating whether the associated configuration or product can be edited.
    /// </summary>
    bool CanEdit { get; }
}
