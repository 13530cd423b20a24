namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Implementation of this interface is intended thread association management.
    /// It is allow to set which thread is associated to a given <see cref="IUIBlockingAccessContext"/> in
    /// in order to check or process delayed actions.
    /// </summary>
    internal interface IUIBlockingAccessContextHost
    {
        /// <summary>
        /// Notifies about <see cref="IUIBlockingAccessContext"/> is associated.
        /// </summary>
        void AccessContextAssociated(IUIBlockingAccessContext context);

        /// <summary>
        /// Notifies that <see cref="IUIBlockingAccessContext"/> is about dissociating from thread.
        /// </summary>
        void AccessContextDissociated(IUIBlockingAccessContext context);

        /// <summary>
        /// Notifies that <see cref="IUIBlockingAccessContext"/> is about disposing.
        /// </summary>
        void AccessContextDisposed(IUIBlockingAccessContext context);
    }
}
