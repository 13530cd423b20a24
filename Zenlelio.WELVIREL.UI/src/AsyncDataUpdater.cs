/*
 * Runs a background loop that batches queued notifications and hands each batch, with one data
 * object allocated for the loop's lifetime, to an asynchronous update callback, pausing between
 * rounds. EnqueueNotification adds to a concurrent queue and starts the loop on first use. The
 * loop drains the queue, optionally adapts its pause to the spacing of notification timestamps,
 * then idles by delay, sleep or spin. Dispose stops new enqueues, waits for the queue to drain,
 * cancels the loop, and waits until the loop's finally block has released the data and cleared the
 * token source.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using JetBrains.Annotations;

namespace Zenlelio.WELVIREL.UI
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class AsyncDataUpdater<TData, TNotification> : IDisposable
        where TData : class
        where TNotification : class, IAsyncDataUpdaterNotification
    {
        #region Private Fields

        /// <summary>
        /// A non-negative value is a fixed pause in milliseconds; a negative value switches to an
        /// adaptive pause whose ceiling is its magnitude.
        /// </summary>
        private readonly int _IdleDuration;
        private readonly EUIThreadIdleType _IdleType;
        [NotNull] private readonly ConcurrentQueue<TNotification> _Queue = new ConcurrentQueue<TNotification>();
        [NotNull] private readonly Func<CancellationToken, TData> _AllocateData;
        [NotNull] private readonly Func<CancellationToken, TData, IList<TNotification>, Task> _UpdateDataAsync;
        [NotNull] private readonly Action<TData> _ReleaseData;
        private long _IsDisposed;
        /// <summary>
        /// Set by the first enqueue and kept until Dispose, so later enqueues reuse the running
        /// loop instead of starting another.
        /// </summary>
        private Task _Task;
        /// <summary>
        /// Cleared by UpdateAsync's finally block; Dispose spins on that to know the loop has
        /// finished releasing its data.
        /// </summary>
        private CancellationTokenSource _TokenSource;

        #endregion Private Fields

        #region Ctor/Dtor

        [EditorBrowsable(EditorBrowsableState.Never)]
        public AsyncDataUpdater([NotNull] Func<CancellationToken, TData> allocateData, [NotNull] Func<CancellationToken, TData, IList<TNotification>, Task> updateDataAsync, [NotNull] Action<TData> releaseData, int idleDuration, EUIThreadIdleType idleType)
        {
            _AllocateData = allocateData ?? throw new System.ArgumentNullException(nameof(allocateData));
            _UpdateDataAsync = updateDataAsync ?? throw new System.ArgumentNullException(nameof(updateDataAsync));
            _ReleaseData = releaseData ?? throw new System.ArgumentNullException(nameof(releaseData));

            _IdleDuration = idleDuration;
            _IdleType = idleType;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Dispose()
        {
            // Only the first caller proceeds; once the flag is set, EnqueueNotification drops new
            // notifications.
            if (InterlockedHelpers.ExchangeLongThreadSafe(ref _IsDisposed, 1) == 0)
            {
                // Blocks the disposing thread until the queue is empty, so pending work is drained
                // before cancellation.
                SpinWait.SpinUntil(() =>
                {
                    return _Queue.IsEmpty;
                });

                // Taking the task out makes this the only path that cancels and disposes it.
                var task = InterlockedHelpers.ExchangeObjectThreadSafe(ref _Task, default);

                if (task != null)
                {
                    var tokenSource = _TokenSource;

                    tokenSource.Cancel();

                    // UpdateAsync clears the token source after releasing the data, so this waits
                    // for cleanup to finish, not just for cancellation to be requested.
                    SpinWait.SpinUntil(() =>
                    {
                        return InterlockedHelpers.GetObjectThreadSafe(ref _TokenSource) == null;
                    });

                    // The task only starts the async update loop, so it completes at its first await. Waiting
                    // here is only a formality once the loop has ended.
                    task.Wait(tokenSource.Token);
                    task.Dispose();
                    tokenSource.Dispose();
                }
            }
        }

        #endregion Ctor/Dtor

        #region Public Methods

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void EnqueueNotification([NotNull] TNotification notification)
        {
            // After Dispose, notifications are dropped without error.
            if (InterlockedHelpers.GetLongThreadSafe(ref _IsDisposed) == 0)
            {
                _Queue.Enqueue(notification);

                // Cheap check before allocating; the exchange below settles races between
                // concurrent first enqueues.
                if (InterlockedHelpers.GetObjectThreadSafe(ref _Task) == null)
                {
                    var tokenSource = new CancellationTokenSource();
                    var token = tokenSource.Token;
                    // The outer task only invokes UpdateAsync and yields the loop's own task; it
                    // is created unstarted so it runs only if this call wins the exchange.
                    Task task = new Task<Task>(() =>
                    {
                        return UpdateAsync(token);

                    }, token);

                    // Only the thread that replaced null starts its loop; a losing thread disposes
                    // its unused task and token source.
                    if (InterlockedHelpers.ExchangeObjectThreadSafe(ref _Task, task) == null)
                    {
                        _TokenSource = tokenSource;

                        task.Start();
                    }
                    else
                    {
                        task.Dispose();
                        tokenSource.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Moves every notification currently queued into a new list, empty if none. It competes
        /// with the loop for the same items, so anything taken here never reaches the update
        /// callback.
        /// </summary>
        public IList<TNotification> DequeueAllNotifications()
        {
            var notifications = new List<TNotification>();

            while (!_Queue.IsEmpty)
            {
                if (_Queue.TryDequeue(out var notification))
                {
                    notifications.Add(notification);
                }
            }

            return notifications;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Allocates the data once, then repeats drain, update and idle until the token is
        /// cancelled. Cancellation seen at the loop check, thrown by the callback or by Task.Delay
        /// ends the loop quietly.
        /// </summary>
        private async Task UpdateAsync(CancellationToken token)
        {
            var data = _AllocateData(token);
            var lastTimestamp = -1L;
            // In adaptive mode the pause starts at one ten-thousandth of the ceiling, rounded up:
            // -20000 starts at 2 ms with a 20000 ms ceiling. Every adaptive branch keeps the pause
            // at least 1 ms.
            var idleDuration = _IdleDuration < 0 ? (int)System.Math.Ceiling(-_IdleDuration * 0.0001) : _IdleDuration;

            try
            {
                while (!token.IsCancellationRequested)
                {
                    if (!_Queue.IsEmpty)
                    {
                        var notifications = new List<TNotification>();

                        // Drains until the queue looks empty, so items enqueued during the drain
                        // join this batch.
                        do
                        {
                            if (_Queue.TryDequeue(out var notification))
                            {
                                notifications.Add(notification);
                            }
                        } while (!_Queue.IsEmpty);

                        var notificationCount = notifications.Count;

                        if (_IdleDuration < 0)
                        {
                            // update dynamic idle duration

                            if (notificationCount > 1)
                            {
                                // adjust idle duration based on timestamp deltas

                                var minDelta = int.MaxValue;

                                for (var i = 1; i < notificationCount; ++i)
                                {
                                    // Timestamps are read as ticks, and each gap is rounded to
                                    // whole milliseconds. Gaps of 3 ms and 8 ms give minDelta 3,
                                    // so the pause becomes at most 1 ms after the integer halving.
                                    minDelta = System.Math.Min((int)System.Math.Round(new System.TimeSpan(notifications[i].Timestamp - notifications[i - 1].Timestamp).TotalMilliseconds, System.MidpointRounding.AwayFromZero), minDelta);
                                }

                                // Clamping to 2 keeps the halved value at least 1 ms, even for
                                // equal or out-of-order timestamps.
                                if (minDelta < 2)
                                {
                                    minDelta = 2;
                                }

                                // This branch only shrinks the pause, to half the smallest gap.
                                // The branches below grow it by one step toward the ceiling when
                                // the drain found nothing, which happens only if another consumer
                                // emptied the queue after the IsEmpty check. A single notification
                                // instead sets it to half the gap since the previous batch, so 4
                                // ms gives 2 ms.
                                idleDuration = System.Math.Min(minDelta / 2, System.Math.Min(idleDuration, -_IdleDuration));
                            }
                            else if (notificationCount == 0)
                            {
                                // adjust idle duration based on iteration interval

                                idleDuration = System.Math.Min(idleDuration + (int)System.Math.Ceiling(-_IdleDuration * 0.0001), -_IdleDuration);
                            }
                            else if (lastTimestamp >= 0)
                            {
                                // adjust idle duration based on iteration interval

                                idleDuration = System.Math.Min(System.Math.Max((int)System.Math.Ceiling(new System.TimeSpan(notifications[0].Timestamp - lastTimestamp).TotalMilliseconds) / 2, 1), -_IdleDuration);
                            }

                            if (notificationCount > 0)
                            {
                                // Remembered so a later single-notification batch can measure its
                                // gap from this batch's end.
                                lastTimestamp = notifications[notificationCount - 1].Timestamp;
                            }
                        }
                        else
                        {
                            lastTimestamp = -1;
                        }

                        // Empty batches skip the callback; the idle step below still runs.
                        if (notificationCount > 0)
                        {
                            try
                            {
                                // Every round gets the same data object, and the callback gets the
                                // token so cancellation can abort a running update.
                                await _UpdateDataAsync(token, data, notifications).ConfigureAwait(false);
                            }
                            catch (System.Exception exception) when (!(exception is System.OperationCanceledException))
                            {
                                // A failing round loses only its own batch. The loop goes on, so
                                // later notifications are still handled and Dispose still sees the
                                // queue drained.
                            }
                        }
                    }

                    // Only Asynchronous frees the thread while waiting, and cancellation makes its
                    // delay throw into the outer catch. Sleep ignores the token for the whole
                    // pause, while Spin returns early once cancellation is requested. An unknown
                    // mode throws on the first round.
                    switch (_IdleType)
                    {
                        case EUIThreadIdleType.Asynchronous:
                            await Task.Delay(idleDuration, token).ConfigureAwait(false);
                            break;

                        case EUIThreadIdleType.Sleep:
                            Thread.Sleep(idleDuration);
                            break;

                        case EUIThreadIdleType.Spin:
                            SpinWait.SpinUntil(() =>
                            {
                                return token.IsCancellationRequested;
                            }, idleDuration);
                            break;

                        default:
                            throw new System.ArgumentOutOfRangeException();
                    }
                }
            }
            catch (System.OperationCanceledException)
            {
            }
            finally
            {
                // Runs on every exit, releasing the data before clearing the token source, which
                // is the signal Dispose waits for.
                _ReleaseData(data);

                InterlockedHelpers.ExchangeObjectThreadSafe(ref _TokenSource, default);
            }
        }

        #endregion Private Methods

        #region Public Properties

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsDisposed
        {
            get
            {
                return InterlockedHelpers.GetLongThreadSafe(ref _IsDisposed) != 0;
            }
        }

        #endregion Public Properties
    }
}
