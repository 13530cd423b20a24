namespace Zenlelio.WELVIREL.Suite.Data
{
    /// <summary>
    /// Explicit zero makes Created the default value of an uninitialized status.
    /// </summary>
    internal enum DataProcessingStatus : int
    {
        Created = 0,
        Initializing,
        ReadyToRun,
        Running,
        Canceled,
        Faulted,
        RanToCompletion
    }
}
