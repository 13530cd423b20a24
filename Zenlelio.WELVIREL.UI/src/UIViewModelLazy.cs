using System.ComponentModel;
using System.Threading;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Calls OnSubscribe only while at least one PropertyChanged handler is attached, and disposes
    /// that subscription when the last handler leaves.
    /// </summary>
    public abstract class UIViewModelLazy : UIViewModel
    {
        private int _SubscriptionCounter = 0;
        private System.IDisposable _Subscription = null;
        private PropertyChangedEventHandler _Handlers = null;

        protected abstract System.IDisposable OnSubscribe();

        internal sealed override event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // The first handler opens the subscription; later handlers only share it.
                _Handlers += value;
                if (Interlocked.Increment(ref _SubscriptionCounter) == 1)
                {
                    _Subscription = OnSubscribe();
                }

                base.PropertyChanged += value;
            }
            remove
            {
                // Only removal of a handler that was added decrements the counter.
                PropertyChangedEventHandler before = _Handlers;
                _Handlers -= value;
                if (ReferenceEquals(before, _Handlers))
                {
                    return;
                }
                if (Interlocked.Decrement(ref _SubscriptionCounter) == 0)
                {
                    _Subscription.Dispose();
                    _Subscription = null;
                }
                base.PropertyChanged -= value;
            }
        }
    }
}
