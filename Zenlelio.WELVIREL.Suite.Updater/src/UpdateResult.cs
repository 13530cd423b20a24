namespace Zenlelio.WELVIREL.Suite.Updater;

/// <summary>
/// Contains the update result.
/// </summary>
internal record UpdateResult
{
    /// <summary>
    /// Success defaults to Failed, so any result made without setting it counts as a failure.
    /// </summary>
    public UpdateResult(string? message = null)
    {
        Message = message;
    }

    public string? Message { get; init; }

    /// <summary>
    /// Contains the result of the update
    /// </summary>
    public UpdateState Success { get; init; }

    /// <summary>
    /// Shared instance. Safe to reuse because its properties are init-only.
    /// </summary>
    public static UpdateResult SuccessResult { get; } = new((string?)null) { Success = UpdateState.Successful };
}
