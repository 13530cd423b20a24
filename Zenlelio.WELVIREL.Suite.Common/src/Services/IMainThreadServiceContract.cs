/*
 * Contract for running work on a main thread. CheckAccess reports a bool. The Invoke, InvokeAsync,
 * CheckAccessAndInvoke and CheckAccessAndInvokeAsync groups each take either an Action, which
 * returns a bool, or a Func, which returns a bool paired with its TResult. Every call takes a
 * priority that defaults to MainThreadPriority.Normal.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public interface IMainThreadServiceContract
    {
        #region Methods

        bool CheckAccess();

        bool Invoke(Action action, MainThreadPriority priority = MainThreadPriority.Normal);

        (bool, TResult) Invoke<TResult>(Func<TResult> func, MainThreadPriority priority = MainThreadPriority.Normal);

        Task<bool> InvokeAsync(Action action, MainThreadPriority priority = MainThreadPriority.Normal);

        Task<(bool, TResult)> InvokeAsync<TResult>(Func<TResult> func, MainThreadPriority priority = MainThreadPriority.Normal);

        bool CheckAccessAndInvoke(Action action, MainThreadPriority priority = MainThreadPriority.Normal);

        (bool, TResult) CheckAccessAndInvoke<TResult>(Func<TResult> func, MainThreadPriority priority = MainThreadPriority.Normal);

        Task<bool> CheckAccessAndInvokeAsync(Action action, MainThreadPriority priority = MainThreadPriority.Normal);

        Task<(bool, TResult)> CheckAccessAndInvokeAsync<TResult>(Func<TResult> func, MainThreadPriority priority = MainThreadPriority.Normal);

        #endregion Methods

        #region Properties

        /// <summary>
        /// A SynchronizationContext that callers can use directly through its Post or Send calls.
        /// </summary>
        SynchronizationContext SynchronizationContext { get; }

        #endregion Properties
    }
}
