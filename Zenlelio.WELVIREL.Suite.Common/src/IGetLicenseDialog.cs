using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Defines the web store dialog contract as an extension to <see cref="ISuiteModalDialog{TResult}"/>.
/// </summary>
[ExcludeFromUIContracts]
public interface IGetLicenseDialog : ISuiteModalDialog<string>
{
    /// <summary>
    /// A method for updating the currently displayed store url and the product id.
    /// </summary>
    /// <param name="storeBaseUrl">The new store base url.</param>
    /// <param name="storeProductId">The new product id.</param>
    void UpdateStoreUrl(string storeBaseUrl, string storeProductId);
}
