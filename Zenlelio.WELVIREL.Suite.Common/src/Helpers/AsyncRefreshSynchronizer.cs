/*
 * Lets only one refresh action run at a time. A caller that takes the atomic gate gets an
 * IDisposable context, and disposing that context opens the gate again. A caller that finds the
 * gate closed polls until it opens. It then either returns null, so it can skip because an action
 * just finished, or, with getFreshAccess, keeps competing for the gate itself. IsAccessBlocked
 * mirrors the gate and is set only after the gate is taken.
 */
using Microsoft.Extensions.Logging;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    internal class AsyncRefreshSynchronizer : NotifyPropertyChanged, IAsyncRefreshSynchronizer
    {
        public AsyncRefreshSynchronizer(ILogger logger)
        {
            _Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }
        public bool IsAccessBlocked { get => GetPropertyInterlocked(ref _IsAccessBlocked); private set => SetPropertyInterlocked(ref _IsAccessBlocked, value, nameof(IsAccessBlocked)); }

        /// <summary>
        /// A null result means another holder finished while this caller waited. A using block
        /// accepts null, but the caller holds no gate then.
        /// </summary>
        public async Task<IDisposable?> GetRefreshContextAsync(int millisecondsDelay = 100, bool getFreshAccess = false)
        {
            if (Interlocked.CompareExchange(ref _AccessGate, 1, 0) != 0)
            {
                _Logger.LogDebug("AsyncRefreshSynchronizer: waiting for already running action to finish");
                while (Volatile.Read(ref _AccessGate) != 0)
                {
                    await Task.Delay(millisecondsDelay).ConfigureAwait(false);
                }
                _Logger.LogDebug("AsyncRefreshSynchronizer: finished waiting for already running action to finish");

                if (getFreshAccess == false)
                {
                    return null;
                }

                // The gate was seen open, but another waiter may take it first, so taking it needs
                // its own compare-exchange loop.
                while (Interlocked.CompareExchange(ref _AccessGate, 1, 0) != 0)
                {
                    await Task.Delay(millisecondsDelay).ConfigureAwait(false);
                }
            }

            _Logger.LogDebug("AsyncRefreshSynchronizer: Access not blocked no need to wait");
            // The gate above is taken atomically, so only one caller at a time gets a context.
            IsAccessBlocked = true;

            return new RefreshContext(this);
        }

        private long _IsAccessBlocked = 0;
        private int _AccessGate = 0;
        private readonly ILogger _Logger;

        private sealed class RefreshContext(AsyncRefreshSynchronizer synchronizer) : IDisposable
        {
            private readonly AsyncRefreshSynchronizer _Synchronizer = synchronizer ?? throw new ArgumentNullException(nameof(synchronizer));

            public void Dispose()
            {
                // Clearing the flag before reopening the gate keeps this false from overwriting
                // the true set by the next caller that takes the gate.
                _Synchronizer.IsAccessBlocked = false;
                Volatile.Write(ref _Synchronizer._AccessGate, 0);
            }
        }
    }
}
