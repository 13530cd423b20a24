using System;
using System.ComponentModel;
using System.Threading;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Provides function to associate a thread to the current context.
    /// Due to a thread can only be associated to a single IUIAccessContext.
    /// A thead context switch is not possible till the IUIAccessContext
    /// is disposed. This method has the following upside:
    /// <list type="bullet">
    /// <item>
    /// By disposing the object the thread will automaticaly
    /// be associated to context switching.
    /// </item>
    /// <item>
    /// By disposing former diviation are fixed in mind. Due to associations til blocked.
    /// </item>
    /// </list> </summary>
    public interface IUIBlockingAccessContext : IDisposable
    {
        /// <summary>
        /// Returns the ManagedThreadId of the caller once it holds the context.
        /// </summary>
        int AssociateThread();

        /// <summary>
        /// Returns 0 when the timeout passes without holding the context.
        /// </summary>
        int AssociateThread(int timeout);

        /// <summary>
        /// False when the calling thread holds nothing.
        /// </summary>
        bool DissociateThread();

        bool IsValid { get; }

        int AssociatedThreadId { get; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        SynchronizationContext SynchronizationContext { get; }
    }
}
