using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (LogMessage).
    /// </summary>
    public interface IActivationLogMessageUiContract
    {
        DateTime Time { get; }

        ILocalizationData Message { get; }
    }
}
