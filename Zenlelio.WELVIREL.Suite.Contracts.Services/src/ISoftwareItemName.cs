using System.ComponentModel;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Shared naming for software items. Name is the key; DisplayName and OneLineDisplayName are texts
/// per culture for display.
/// </summary>
public interface ISoftwareItemName : INotifyPropertyChanged
{
    /// <summary>
    /// Gets the software name of the dependency.
    /// </summary>
    String Name { get; }

    IReadOnlyDictionary<SuiteCulture, String> DisplayName { get; }

    /// <remarks>
    /// This property is not initialized by the XML import.
    /// </remarks>
    IReadOnlyDictionary<SuiteCulture, String> OneLineDisplayName { get; }
}
