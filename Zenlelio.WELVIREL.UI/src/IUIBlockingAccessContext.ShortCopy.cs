/*
 * Chart series call AssociateThread before reading their collection and DissociateThread
 * afterwards; one overload takes a timeout.
 */
using System;

namespace Zenlelio.WELVIREL.UI
{
  public interface IUIBlockingAccessContext : IDisposable
  {
    int AssociateThread();
    int AssociateThread(int millisecondsTimeout);
    bool DissociateThread();
    int AssociatedThreadId { get; }
    bool IsValid { get; }
  }
}
