using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Provides functionality for navigating to different site urls and retrieving information about the current navigation state.
/// </summary>
/// <remarks>Implementations of this interface enable navigation within the site, maintain a history of visited
/// urls, and expose the base url for resolving relative paths. Use this interface to manage site urls programmatically
/// and to determine the most recent navigation action performed.</remarks>
public interface ISiteService : INotifyPropertyChanged
{
    /// <summary>
    /// Navigate to a certain site url.
    /// </summary>
    void NavigateTo(String url);

    /// <summary>
    /// Gets the site base url.
    /// </summary>
    String BaseUrl { get; }

    /// <summary>
    /// Gets the site last (relative) requested url on call of the Navigate method.
    /// </summary>
    String LastRequestedUrl { get; }
}
