using System;
using System.Threading;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers;

/// <summary>
/// Provides an async-friendly implementation of a reader/writer lock.
/// </summary>
/// <remarks>
/// <para>
/// This type is designed for scenarios where multiple concurrent readers are allowed but writers
/// require exclusive access. It is suitable for both synchronous and asynchronous callers.
/// </para>
/// <para>
/// The implementation uses three <see cref="SemaphoreSlim"/> instances:
/// </para>
/// <list type="bullet">
/// <item><description><c>Turnstile</c> to ensure writers can acquire the lock without starvation, since waiting readers have this semaphore assigned.</description></item>
/// <item><description><c>Writelock</c> to ensure exclusive access for writers.</description></item>
/// <item><description><c>_ReadersGate</c> to get access to a writer in order to add/remove a reader</description></item>
/// </list>
/// </remarks>
public sealed class AsyncReaderWriterLock
{
    /// <summary>
    /// Represents an async-friendly reader/writer lock.
    /// </summary>
    private readonly SemaphoreSlim _Turnstile = new(1, 1);
    /// <summary>
    /// Taken by the first reader and released by the last, or held by a single writer, so readers
    /// and a writer never overlap.
    /// </summary>
    private readonly SemaphoreSlim _WriteLock = new(1, 1);
    /// <summary>
    /// Guards _Readers; held only briefly, never while waiting on the write lock by a writer.
    /// </summary>
    private readonly SemaphoreSlim _ReadersGate = new(1, 1);
    /// <summary>
    /// Number of active read handles; the 0-to-1 and 1-to-0 changes take and release the write
    /// lock.
    /// </summary>
    private int _Readers;

    /// <summary>
    /// Acquires a read lock asynchronously.
    /// </summary>
    /// <param name="ct">A cancellation token used while waiting to acquire the lock.</param>
    /// <returns> An <see cref="IDisposable"/> value that releases the lock when disposed.</returns>
    public async ValueTask<IDisposable> ReadLockAsync(CancellationToken ct = default)
    {
        await _ReadersGate.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // While readers hold the write lock, a later reader only raises the count.
            if (_Readers > 0)
            {
                _Readers++;
                return new Releaser(this, false, false);
            }
        }
        finally
        {
            _ReadersGate.Release();
        }
        // Passing through the turnstile makes the first reader queue behind any writer
        // already waiting, which keeps writers from starving; the gate is not held meanwhile.
        await _Turnstile.WaitAsync(ct).ConfigureAwait(false); // to block future Write requests 
        try
        {
            await _ReadersGate.WaitAsync(ct).ConfigureAwait(false);
            try
            {
                // The count is incremented before the write lock is taken, so later readers see a
                // nonzero count and skip waiting, queued behind this gate instead.
                _Readers++;
                // Block incoming writers
                if (_Readers == 1)
                {
                    try
                    {
                        await _WriteLock.WaitAsync(ct).ConfigureAwait(false);
                    }
                    catch
                    {
                        // Undoing the increment on cancellation lets the next reader become first
                        // again and take the write lock.
                        _Readers--;
                        throw;
                    }
                }
            }
            finally
            {
                _ReadersGate.Release();
            }
        }
        finally
        {
            _Turnstile.Release(); // free to accept next Write request, we have a _wrtlock anyway
        }
        // A read handle does not hold the turnstile.
        return new Releaser(this, false, false);
    }

    /// <summary>
    /// Acquires a read lock synchronously.
    /// </summary>
    /// <returns>Returns an <see cref="IDisposable"/> value that releases the lock when disposed.</returns>
    public IDisposable ReadLock()
    {
        // Unlike the asynchronous version, a failed wait here leaves _Readers incremented.
        _ReadersGate.Wait();
        try
        {
            if (_Readers > 0)
            {
                _Readers++;
                return new Releaser(this, false, false);
            }
        }
        finally
        {
            _ReadersGate.Release();
        }
        _Turnstile.Wait(); // to block future Write requests 
        try
        {
            _ReadersGate.Wait();
            try
            {
                _Readers++;
                // Block incoming writers
                if (_Readers == 1)
                {
                    _WriteLock.Wait();
                }
            }
            finally
            {
                _ReadersGate.Release();
            }
        }
        finally
        {
            _Turnstile.Release(); // free to accept next Write request, we have a _wrtlock anyway
        }
        return new Releaser(this, false, false);
    }

    /// <summary>
    /// Acquires a write lock asynchronously.
    /// </summary>
    /// <param name="ct">A cancellation token used while waiting to acquire the lock.</param>
    /// <returns>Returns an <see cref="IDisposable"/> value that releases the lock when disposed.</returns>
    public async ValueTask<IDisposable> WriteLockAsync(CancellationToken ct = default)
    {
        // A writer holds the turnstile for its whole lifetime, so new first readers queue behind
        // it.
        await _Turnstile.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            await _WriteLock.WaitAsync(ct).ConfigureAwait(false);
        }
        catch { _Turnstile.Release(); throw; }
        return new Releaser(this, true, true);
    }

    /// <summary>
    /// Acquires a write lock synchronously.
    /// </summary>
    /// <returns>Returns an <see cref="IDisposable"/> value that releases the lock when disposed.</returns>
    public IDisposable WriteLock()
    {
        _Turnstile.Wait();
        try
        {
            _WriteLock.Wait();
        }
        catch { _Turnstile.Release(); throw; }
        return new Releaser(this, true, true);
    }

    /// <summary>
    /// Converts an existing asynchronous write lock into a read lock without allowing another writer to take the <see cref="_WriteLock"/>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The current write handle becomes invalid and must not be used again after this
    /// method succeeds.
    /// </para>
    /// <para>
    /// The returned handle represents the new read lock and must be disposed to release it.
    /// </para>
    /// </remarks>
    /// <param name="writeHandle">The write lock handle previously acquired for this lock instance.</param>
    /// <param name="ct">A cancellation token used while waiting to acquire the reader gate.</param>
    /// <returns>An async lock handle that represents the new read lock.</returns>
    /// <exception cref="InvalidOperationException">
    /// Thrown when <paramref name="writeHandle"/> is not a valid write handle for this lock
    /// instance, or when the write handle has already been released or downgraded.
    /// </exception>
    public async ValueTask<IDisposable> DowngradeToReadAsync(IDisposable writeHandle, CancellationToken ct = default)
    {
        // Invalidate sets the owner to null, so a handle that was already downgraded or disposed
        // fails this check.
        if (writeHandle is not Releaser rel || !rel.IsWriteFor(this))
        {
            throw new InvalidOperationException("Invalid write handle for this lock, or it has already been released.");
        }

        await _ReadersGate.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // The count rises to at least one while the write lock is still held, so the write
            // lock passes directly to readers and no writer can get in between.
            _Readers++;
        }
        finally
        { _ReadersGate.Release(); }

        // Критично: освободить Turnstile, чтобы читатели могли копиться дальше.
        rel.ReleaseTurnstileIfHeld();

        // ReSharper disable once MethodHasAsyncOverload
        rel.Invalidate();
        // The returned read handle will release the write lock when the last reader disposes it.
        return new Releaser(this, false, false);
    }

    /// <summary>
    /// Converts an existing synchronous write lock into a read lock without allowing another writer to take the <see cref="_WriteLock"/>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The current write handle becomes invalid and must not be used again after this
    /// method succeeds.
    /// </para>
    /// <para>
    /// The returned handle represents the new read lock and must be disposed to release it.
    /// </para>
    /// </remarks>
    /// <param name="writeHandle">The write lock handle previously acquired for this lock instance.</param>
    /// <returns>An <see cref="IDisposable"/> that represents the new read lock.</returns>
    /// <exception cref="InvalidOperationException">
    /// Thrown when <paramref name="writeHandle"/> is not a valid write handle for this lock
    /// instance, or when the write handle has already been released or downgraded.
    /// </exception>
    public IDisposable DowngradeToRead(IDisposable writeHandle)
    {
        if (writeHandle is not Releaser rel || !rel.IsWriteFor(this))
        {
            throw new InvalidOperationException("Invalid write handle for this lock, or it has already been released.");
        }

        _ReadersGate.Wait();
        try
        {
            _Readers++;
        }
        finally
        { _ReadersGate.Release(); }

        // Критично: освободить Turnstile, чтобы читатели могли копиться дальше.
        rel.ReleaseTurnstileIfHeld();

        // ReSharper disable once MethodHasAsyncOverload
        rel.Invalidate();
        return new Releaser(this, false, false);
    }

    /// <summary>
    /// Disposable releaser for read/write handles.
    /// </summary>
    private sealed class Releaser : IDisposable
    {
        /// <summary>
        /// Cleared by Dispose or Invalidate; the atomic exchange makes a second Dispose do nothing.
        /// </summary>
        private AsyncReaderWriterLock? _Owner; // sealed, reference, but still disposable
        private readonly bool _IsWrite;
        private bool _HeldTurnstile;

        /// <summary>
        /// Initializes a new instance of the <see cref="Releaser"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="isWrite">if set to <c>true</c> [is write].</param>
        /// <param name="heldTurnstile">if set to <c>true</c> [held turnstile].</param>
        public Releaser(AsyncReaderWriterLock owner, bool isWrite, bool heldTurnstile = false)
        {
            _Owner = owner;
            _IsWrite = isWrite;
            _HeldTurnstile = heldTurnstile;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            var owner = Interlocked.Exchange(ref _Owner, null);
            if (owner == null)
            {
                return;
            }

            if (_IsWrite)
            {
                // The write lock is released before the turnstile, so a waiting writer passes the
                // turnstile only once the write lock is free.
                owner._WriteLock.Release();

                if (_HeldTurnstile)
                {
                    owner._Turnstile.Release();
                }
            }
            else
            {
                // A read release blocks on the gate synchronously, even when the handle came from
                // an asynchronous acquire.
                owner._ReadersGate.Wait();
                try
                {
                    owner._Readers--;
                    if (owner._Readers == 0)
                    {
                        // last reader releases the write lock
                        owner._WriteLock.Release();
                    }
                }
                finally
                {
                    owner._ReadersGate.Release();
                }
            }
        }

        /// <summary>
        /// Determines whether this instance is a write lock handle for the specified lock owner.
        /// </summary>
        /// <param name="owner">The lock instance to compare against, or <see langword="null"/> to treat as no lock instance..</param>
        /// <returns><see langword="true"/> if this instance is a write lock handle and is associated with the specified lock instance; otherwise, <see langword="false"/> is returned.</returns>
        public bool IsWriteFor(AsyncReaderWriterLock? owner) => _IsWrite && ReferenceEquals(_Owner, owner);

        /// <summary>
        /// Invalidates the current lock instance.
        /// </summary>
        public void Invalidate()
        {
            // The turnstile flag is cleared first, so the handle can no longer release the
            // turnstile after it loses its owner.
            _HeldTurnstile = false;
            Interlocked.Exchange(ref _Owner, null);
        }

        /// <summary>
        /// Releases the turnstile if it is currently held.
        /// </summary>
        public void ReleaseTurnstileIfHeld()
        {
            var owner = _Owner;
            if (owner == null)
            {
                return;
            }
            // Clearing the flag before the release means a later Dispose on this handle cannot
            // release the turnstile a second time.
            if (_HeldTurnstile)
            {
                _HeldTurnstile = false;
                owner._Turnstile.Release();
            }
        }
    }
}
