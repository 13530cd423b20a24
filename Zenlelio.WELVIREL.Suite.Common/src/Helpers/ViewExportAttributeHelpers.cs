using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers;

/// <summary>
/// Helper class to create automation ids for <see cref="ViewExportAttribute" />.
/// </summary>
public static class ViewExportAttributeHelpers
{
    /// <summary>
    /// Gets the associated automation ID based on the contract type and region id.
    /// </summary>
    /// <param name="attribute">The view export attribute.</param>
    /// <returns>The automation id or null if the attribute has no contract type.</returns>
    public static string? GetAssociatedAutomationId(this ViewExportAttribute attribute)
    {
        // RegionId is used only when it is a string; any other value counts as having no region.
        return attribute?.Id is Type contractType
            ? GetAssociatedAutomationId(contractType, attribute.RegionId as string)
            : null;
    }

    /// <summary>
    /// Gets the associated automation id based on the contractType and the regionId.
    /// </summary>
    /// <param name="contract">The contract type.</param>
    /// <param name="regionId">The optional region id.</param>
    public static string? GetAssociatedAutomationId(Type contract, string? regionId = null)
    {
        // With a region the result is "Name_region", for example "IFooView_Main"; without one it
        // is the plain type name.
        return contract == null
            ? null
            : regionId == null
                ? contract.Name ?? ""
                : contract.Name + "_" + regionId;
    }
}
