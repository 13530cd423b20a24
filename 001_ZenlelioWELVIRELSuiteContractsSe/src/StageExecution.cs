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
    OnCancel
}
