using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Provides methods and properties for managing and navigating the ZENLELIO Tech Guide site.
/// </summary>
public interface ITechGuideSiteServiceContract : ISiteService, INotifyPropertyChanged
{
    /// <summary>
    /// Determines whether the specified URL is recognized as a fallback URL.
    /// </summary>
    Boolean IsFallbackUrl(String url);

    /// <summary>
    /// Indicates whether the offline tech guide is used for navigation and information retrieval.
    /// </summary>
    Boolean UseOfflineTechGuide { set; }

    /// <summary>
    /// Gets the full path of the local Cleanup document that is required to be displayed on the Tech Guide.
    /// </summary>
    String OfflineTechGuidePath { get; }
}
