/*
 * Ways a UI thread can wait while idle: asynchronously, by sleeping, or by spinning.
 */
namespace Zenlelio.WELVIREL.UI
{
  public enum EUIThreadIdleType
  {
    Asynchronous,
    Sleep,
    Spin
  }
}
