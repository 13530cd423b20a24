using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Defines the license wizard contract.
/// </summary>
[ExcludeFromUIContracts]
public interface ILicenseWizard : INotifyPropertyChanged
{
    /// <summary>
    /// Change notification goes through INotifyPropertyChanged, so bindings can follow ActionState.
    /// </summary>
    LicenseActionState ActionState { get; }
}
