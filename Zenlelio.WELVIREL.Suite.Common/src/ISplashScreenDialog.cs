namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Interface to a splash screen dialog.
/// </summary>
public interface ISplashScreenDialog : IDisposable
{
    /// <summary>
    /// Displays the splash screen on a separate thread.
    /// </summary>
    void ShowInParallelThread();

    /// <summary>
    /// Sets the optional message.
    /// </summary>
    void SetMessage(string message);

    /// <summary>
    /// Closes the splash screen.
    /// </summary>
    void Close();
}
