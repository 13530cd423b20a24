using System;
using System.Threading;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers;

/// <summary>
/// Helpers for Task processing with cancellation.
/// </summary>
internal static class AsyncHelpers
{
    private static readonly ILogger _Logger;

    static AsyncHelpers()
    {
        // The logger factory must be exported before this class is first used, or the type
        // initializer throws.
        _Logger = (SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValueOrDefault<ILoggerFactory>()
                        ?? throw new InvalidOperationException($"{typeof(ILoggerFactory)} is not available at this point"))
            .CreateLogger("AsyncHelpers");
    }

    /// <summary>
    /// A helper to cancel (task aborting) any asynchronous operation that does not accept a CancellationToken.
    /// </summary>
    /// <param name="cancellableAsyncFunc">Input func.</param>
    /// <param name="millisecondsDelay">A milliseconds delay.</param>
    /// <returns>
    ///  ATTENTION: any side effect postponed after the OperationCanceledException will be lost. However is better than a frozen application.
    /// </returns>
    public static async Task<bool> CancelTaskAfter(Func<CancellationToken, Task> cancellableAsyncFunc, int millisecondsDelay)
    {
        // The token also reaches the function; the wait ends at the limit even if the function
        // ignores it.
        CancellationTokenSource cts = new();
        try
        {
            // The countdown starts before the function is called, so time spent building the task
            // counts toward the limit.
            cts.CancelAfter(millisecondsDelay);
            Task task = cancellableAsyncFunc(cts.Token);
            if (await Task.WhenAny(task, Task.Delay(Timeout.Infinite, cts.Token)).ConfigureAwait(false) != task)
                throw new OperationCanceledException(cts.Token);
            await task.ConfigureAwait(false);
            // True means the function finished within the limit; other exceptions than
            // cancellation propagate.
            return true;
        }
        catch (OperationCanceledException canceledException)
        {
            _Logger.LogDebug(canceledException, "Timeout error on CancelTaskAfter after {millisecondsDelay}", millisecondsDelay);
            // Any OperationCanceledException, including one not caused by this timeout, is
            // reported as a timeout.
            return false;
        }
        finally
        {
            cts.Dispose();
        }
    }

    /// <inheritdoc cref="CancelTaskAfter(Func{CancellationToken, Task}, int)"/>
    /// <typeparam name="TResult">A return type.</typeparam>
    /// <param name="cancellableAsyncFunc">Input func.</param>
    /// <param name="millisecondsDelay">A milliseconds delay.</param>
    /// <param name="fallbackResult">A fallback result if function is canceled.</param>
    /// <returns>
    ///     A value returned by func or fallbackResult.
    /// </returns>
    public static async Task<TResult> CancelTaskAfter<TResult>(Func<CancellationToken, Task<TResult>> cancellableAsyncFunc,
        int millisecondsDelay, TResult fallbackResult = default)
    {
        using var cts = new CancellationTokenSource();

        try
        {
            cts.CancelAfter(millisecondsDelay);
            // The function's own result is returned when it finishes in time; the fallback only on
            // cancellation.
            Task<TResult> task = cancellableAsyncFunc(cts.Token);
            if (await Task.WhenAny(task, Task.Delay(Timeout.Infinite, cts.Token)).ConfigureAwait(false) != task)
                throw new OperationCanceledException(cts.Token);
            return await task.ConfigureAwait(false);
        }
        catch (OperationCanceledException canceledException)
        {
            _Logger.LogDebug(canceledException, "Timeout error on CancelTaskAfter<TResult> after {millisecondsDelay}", millisecondsDelay);
            return fallbackResult;
        }
    }
}
