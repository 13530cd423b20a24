namespace Zenlelio.WELVIREL.Suite.Updater;

/// <summary>
/// Possible update states
/// </summary>
internal enum UpdateState
{
    /// <summary>
    /// Must stay first so that the default value of UpdateResult.Success means Failed.
    /// </summary>
    Failed,

    Successful,

    PartiallySuccessful
}
