namespace Zenlelio.WELVIREL.Suite.Common.Services;

/// <summary>
/// Structure for all data for solutions.
/// </summary>
public record SolutionEntryData
{
    /// <summary>
    /// Gets the identifier including the major version.
    /// </summary>
    /// <value>
    /// The identifier containing the major version.
    /// </value>
    public string IdMajorVersion { get; init; }

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>
    /// The display name.
    /// </value>
    public string Name { get; init; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is favorite solution.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is favorite solution; otherwise, <c>false</c>.
    /// </value>
    public bool IsFavorite { get; set; }
}
