namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Defines when a stage is executed.
/// </summary>
public enum StageExecution
{
    /// <summary>
    /// Always runs regardless of the outcome; each of the others runs only on its matching outcome.
    /// </summary>
    Always,
    OnError,
    OnSuccess,
    OnCancel,

    /// <summary>
    /// Names the installation run uses for the same outcomes: it starts with Continue, switches to
    /// Abort when a stage aborts and to Fallback when a stage fails.
    /// </summary>
    Continue = OnSuccess,
    Abort = OnCancel,
    Fallback = OnError,

    /// <summary>
    /// Names the stages are given: Important stages (and the stage defaults) run only while every
    /// stage before them succeeded; Regular and OnlineAndOffline stages run whatever the outcome.
    /// </summary>
    WhenSuccessful = OnSuccess,
    Important = OnSuccess,
    NewInstallation = OnSuccess,
    Online = OnSuccess,
    Regular = Always,
    OnlineAndOffline = Always
}
