using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    /// <summary>
    /// Provides a lock-like pattern for operations that require exclusive access
    /// to a shared service while also exposing an <c>IsAccessBlocked</c> signal.
    /// </summary>
    public interface IAsyncRefreshSynchronizer : INotifyPropertyChanged
    {
        /// <summary>
        /// Acquires exclusive access to the shared service for the lifetime of the returned context (a
        /// <see cref="System.IDisposable"/>). Releasing the context (typically via a
        /// <c>using</c> block) returns access.
        /// </summary>
        /// <param name="millisecondsDelay">Delay in milliseconds between access attempts.</param>
        /// <param name="getFreshAccess">When true, the call requests fresh access to the shared service.</param>
        /// <returns>A release context that must be disposed to release the access.</returns>
        Task<IDisposable> GetRefreshContextAsync(int millisecondsDelay = 100, bool getFreshAccess = false);

        /// <summary>
        /// Signals whether access to the shared service is currently blocked.
        /// </summary>
        bool IsAccessBlocked { get; }
    }
}
