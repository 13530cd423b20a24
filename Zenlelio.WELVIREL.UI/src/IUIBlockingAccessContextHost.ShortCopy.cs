/*
 * Internal host notified whenever one of its blocking access contexts is associated, dissociated
 * or disposed.
 */
namespace Zenlelio.WELVIREL.UI
{
  internal interface IUIBlockingAccessContextHost
  {
    void AccessContextAssociated(IUIBlockingAccessContext accessContext);
    void AccessContextDisposed(IUIBlockingAccessContext accessContext);
    void AccessContextDissociated(IUIBlockingAccessContext accessContext);
  }
}
