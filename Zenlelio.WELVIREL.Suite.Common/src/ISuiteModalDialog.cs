using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Defines the suite modal dialog contract as extension to <see cref="ISuiteDialogWithResult{TResult}"/>.
/// </summary>
[ExcludeFromUIContracts]
public interface ISuiteModalDialog<out TResult> : ISuiteDialogWithResult<TResult>
{
    /// <summary>
    /// Shows the dialog as a modal dialog.
    /// </summary>
    /// <returns>The modal result.</returns>
    TResult ShowModal();
}
