using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelvoTro.TelemetryNetCommon.Contracts;

namespace VelvoTro.TelemetryNetCommon
{
    /// <summary>
    /// Collects notifications from any thread and hands them in batches to an update function that
    /// runs on one background task. The task starts with the first notification: it allocates the
    /// data, calls the update function once per idle period (also with an empty batch, so time
    /// based work can run) and releases the data when the updater is disposed. Dispose hands the
    /// notifications still queued to a last update before the data is released.
    /// </summary>
    public class AsyncDataUpdater<TData, TNotification> : IDisposable
        where TData : class
        where TNotification : class, IAsyncDataUpdaterNotification
    {
        private const int _IDLE_DURATION_MS = 500;

        private readonly Func<CancellationToken, TData> _AllocateData;
        private readonly Func<CancellationToken, TData, IList<TNotification>, Task> _UpdateDataAsync;
        private readonly Action<TData> _ReleaseData;

        private readonly ConcurrentQueue<TNotification> _Queue = new ConcurrentQueue<TNotification>();
        private readonly CancellationTokenSource _WakeUpTokenSource = new CancellationTokenSource();
        private long _IsDisposed;
        private Task _Task;

        public AsyncDataUpdater(Func<CancellationToken, TData> allocateData, Func<CancellationToken, TData, IList<TNotification>, Task> updateDataAsync, Action<TData> releaseData)
        {
            _AllocateData = allocateData ?? throw new ArgumentNullException(nameof(allocateData));
            _UpdateDataAsync = updateDataAsync ?? throw new ArgumentNullException(nameof(updateDataAsync));
            _ReleaseData = releaseData ?? throw new ArgumentNullException(nameof(releaseData));
        }

        public void EnqueueNotification(TNotification notification)
        {
            if (IsDisposed) return;

            _Queue.Enqueue(notification);

            if (InterlockedHelpers.GetObjectThreadSafe(ref _Task) == null)
            {
                Task task = new Task(() => UpdateAsync(CancellationToken.None).Wait());
                if (Interlocked.CompareExchange(ref _Task, task, null) == null) task.Start();
            }
        }

        public void Dispose()
        {
            if (InterlockedHelpers.ExchangeLongThreadSafe(ref _IsDisposed, 1) != 0) return;

            // wake the task up for its last update and wait until the data is released
            _WakeUpTokenSource.Cancel();
            InterlockedHelpers.GetObjectThreadSafe(ref _Task)?.Wait();

            _WakeUpTokenSource.Dispose();
        }

        private async Task UpdateAsync(CancellationToken token)
        {
            TData data = _AllocateData(token);
            try
            {
                bool isLastUpdate;
                do
                {
                    // read before the queue is emptied, so nothing queued before Dispose is missed
                    isLastUpdate = IsDisposed;

                    List<TNotification> notifications = new List<TNotification>();
                    while (_Queue.TryDequeue(out TNotification notification)) notifications.Add(notification);

                    try
                    {
                        await _UpdateDataAsync(token, data, notifications).ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                        // a failing update must not end the updater; the next period tries again
                    }

                    if (!isLastUpdate)
                    {
                        try
                        {
                            await Task.Delay(_IDLE_DURATION_MS, _WakeUpTokenSource.Token).ConfigureAwait(false);
                        }
                        catch (OperationCanceledException)
                        {
                        }
                    }
                } while (!isLastUpdate);
            }
            finally
            {
                _ReleaseData(data);
            }
        }

        public bool IsDisposed => InterlockedHelpers.GetLongThreadSafe(ref _IsDisposed) != 0;
    }
}
