/*
 * A notification from an asynchronous data updater carries only its timestamp as a long.
 */
namespace Zenlelio.WELVIREL.UI
{
    public interface IAsyncDataUpdaterNotification
    {
        long Timestamp { get; }
    }
}
