using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Defines the suite dialog contract with result.
/// </summary>
[ExcludeFromUIContracts]
public interface ISuiteDialogWithResult<out TResult> : ISuiteDialogServiceDependency, INotifyPropertyChanged
{
    /// <summary>
    /// Gets the result from this window which is set by the IapDialogService after the result was set.
    /// </summary>
    TResult Result { get; }

    /// <summary>
    /// Gets a flag indicating if the result is already set.
    /// </summary>
    bool IsResultSet { get; }
}
