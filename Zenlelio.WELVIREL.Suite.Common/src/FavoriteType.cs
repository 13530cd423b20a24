using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Enum used to specify a <see cref="Configuration" /> favorite type identifier.
/// </summary>
[SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Naming of Enum is used by dynamically JSON settings.")]
public enum FavoriteType
{
    /// <summary>
    /// The member names are read and written as text by the JSON settings, so renaming one breaks
    /// stored favorites.
    /// </summary>
    Product,
    Configuration,

    // Names the solution and configuration models give their favorites.
    App = Product,
    SolutionConfiguration = Configuration
}
