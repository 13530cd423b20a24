using System;
using System.ComponentModel;
using System.Threading;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// This class can be used to finally distinguish between the current running thread
    /// and a context switch. The first thread is always intended the UI thread.
    /// Associating the thread to to UI context, the thread is so associated to the business (BL) context.
    /// <para/>
    /// Only one thread can have access to the renderer at a single time point. So if one thread is
    /// using the context, the other one has to wait his turn. This should ensure that operations
    /// are not interferring on the one side. The other side is that this class provides access
    /// to continue the last operation.
    /// <list type="bullet">
    /// <item>
    /// Every associations is finally performed by calling the <see cref="IDisposable.Dispose"/> method.
    /// </item>
    /// </list>
    /// </summary>
    /// <remarks>
    /// <see cref="AccessContext"/> are normaly created by the <see cref="IUIBlockingAccessContextHost"/>
    /// </remarks>
    internal class AccessContext : IUIBlockingAccessContext
    {
        #region class AssociationInfo

        /// <summary>
        /// Snapshot of the thread that first takes the context; Counter counts nested re-entries
        /// beyond the first.
        /// </summary>
        private class AssociationInfo
        {
            public AssociationInfo() 
            {
                Id = Thread.CurrentThread.ManagedThreadId;
                SynchronizationContext = SynchronizationContext.Current;
            }

            public int Id { get; }

            public int Counter { get; set; }

            public SynchronizationContext SynchronizationContext { get; }
        }

        #endregion

        private IUIBlockingAccessContextHost _Host;
        private AssociationInfo _Info;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessContext"/> class.
        /// </summary>
        public AccessContext(IUIBlockingAccessContextHost host)
        {
            _Host = host;
        }

        /// <summary>
        /// Disposes the current instance of <see cref="AccessContext"/>.
        /// </summary>
        public void Dispose()
        {
            // CompareExchange with null/null is an atomic read of the field.
            var host = Interlocked.CompareExchange(ref _Host, null, null);
            if (host != null)
            {
                // Only one disposer swaps the host to null; a second call sees null and does
                // nothing.
                SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref _Host, null, host) != host);

                var info = Interlocked.CompareExchange(ref _Info, null, null);
                if (info != null)
                {
                    // Disposal releases any holder, even another thread, without its dissociation
                    // notice.
                    SpinWait.SpinUntil(() => Interlocked.CompareExchange(ref _Info, null, info) != info);
                }
                host.AccessContextDisposed(this);
            }
        }

        /// <summary>
        /// Associates the calling thread. If the thread is blockend by an other
        /// instance the call will block till the blocking instance is dissociated.
        /// </summary>
        /// <returns>The id of the associated thread.</returns>
        public int AssociateThread()
        {
            var spinWait = new SpinWait();
            var newInfo = new AssociationInfo();
            while (true)
            {
                // Only succeeds when free; a held context returns the current holder instead.
                var info = Interlocked.CompareExchange(ref _Info, newInfo, null);
                if (info == null) // no info
                {
                    break;
                }

                if (info.Id == newInfo.Id) // same thread increase count
                {
                    // Re-entry by the same thread bumps the counter without atomicity, which holds
                    // only because the owning thread alone changes it.
                    info.Counter++;
                    break;
                }

                spinWait.SpinOnce();
            }
            // Throws NullReferenceException after Dispose because _Host is then null.
            _Host.AccessContextAssociated(this);
            return newInfo.Id;
        }

        public int AssociateThread(int millisecondsTimeout)
        {
            var result = 0;
            var newInfo = new AssociationInfo();
            SpinWait.SpinUntil(() =>
            {
                var info = Interlocked.CompareExchange(ref _Info, newInfo, null);
                if (info == null) // no info
                {
                    result = newInfo.Id;
                    return true;
                }
                if (info.Id == newInfo.Id) // same thread increase count
                {
                    result = info.Id;
                    info.Counter++;
                    return true;
                }
                return false;
            }, millisecondsTimeout);
            // ManagedThreadId is positive, so 0 means the wait timed out and no notice is sent.
            if (result > 0)
            {
                _Host.AccessContextAssociated(this);
            }
            return result;
        }

        /// <summary>
        /// Opposite of <see cref="AssociateThread()" />.
        /// </summary>
        /// <returns><code>True</code> if the thread could be dissociated, <code>false</code> otherwise.</returns>
        public bool DissociateThread()
        {
            var spinWait = new SpinWait();
            AssociationInfo info = null;
            while (true)
            {
                // First pass compares against null, so it only reads the holder; the next pass
                // clears it once info is set.
                var newInfo = Interlocked.CompareExchange(ref _Info, null, info);
                if (newInfo == info)
                {
                    break;
                }

                if (info == null)
                {
                    // Another thread's holding cannot be released; this returns false.
                    if (newInfo.Id != Thread.CurrentThread.ManagedThreadId)
                    {
                        break;
                    }

                    info = newInfo;
                    // Nested holds only decrement, keep the context held, yet still notify and
                    // return true.
                    if (newInfo.Counter > 0)
                    {
                        newInfo.Counter--;
                        break;
                    }
                }

                spinWait.SpinOnce();
            }

            if (info != null)
            {
                _Host.AccessContextDissociated(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if the current <see cref="AccessContext"/> is not yet disposed.
        /// </summary>
        public bool IsValid {get {
                return (Interlocked.CompareExchange(ref _Host, null, null) != null);
            }
        }

        /// <summary>
        /// Id of the associated thread. Returns <c>0</c> if no thread
        /// is associated to this <see cref="AccessContext"/>
        /// </summary>
        public int AssociatedThreadId { get {
                return (Interlocked.CompareExchange(ref _Info, null, null))?.Id ?? 0;
            }
        }

        /// <summary>
        /// The actual <see cref="SynchronizationContext"/> of the
        /// thread which is associated to this <see cref="AccessContext"/>.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SynchronizationContext SynchronizationContext { get {
                return (Interlocked.CompareExchange(ref _Info, null, null))?.SynchronizationContext;
            }
        }
    }
}
