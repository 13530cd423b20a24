using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Defines the suite non modal dialog contract as extension to <see cref="ISuiteDialogWithResult{TResult}"/>.
/// Use this one when you want to show some progress on a separate thread while performing an interaction.
/// </summary>
[ExcludeFromUIContracts]
public interface ISuiteNonModalDialog<out TResult> : ISuiteDialogWithResult<TResult>
{
    /// <summary>
    /// Shows the dialog.
    /// </summary>
    void Show();

    /// <summary>
    /// Shows the dialog on a separate thread.
    /// </summary>
    void ShowInParallelThread();

    /// <summary>
    /// Closes the dialog.
    /// </summary>
    void Close();
}
