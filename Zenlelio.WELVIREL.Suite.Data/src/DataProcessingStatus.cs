namespace Zenlelio.WELVIREL.Suite.Data
{
    /// <summary>
    /// Explicit zero makes Created the default value of an uninitialized status. As with TaskStatus,
    /// every status after RanToCompletion is an end without completion: pipelines pick the lowest
    /// one of their stages.
    /// </summary>
    internal enum DataProcessingStatus : int
    {
        Created = 0,
        Initializing,
        ReadyToRun,
        Running,
        RanToCompletion,
        Canceled,
        Faulted,

        // Names the stages use for the same statuses.
        NotInitialized = Created,
        WaitingToRun = ReadyToRun,
        Completed = RanToCompletion,
        Succeeded = RanToCompletion,
        Cancelled = Canceled,
        Failed = Faulted,

        // Ends that are not a completion: a stage refusing its input, or errors reported by the data.
        Refused,
        ExternalDataProcessingErrorsOccurred
    }
}
