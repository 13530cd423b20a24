/*
 * Disposable monitor whose Start takes the callback that receives activation data strings.
 */
namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public interface IClipboardActivationDataMonitorServiceContract : IDisposable
    {
        void Start(Action<string> activationDataReceivedCallback);
    }
}
