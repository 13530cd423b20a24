namespace Zenlelio.WELVIREL.Suite.Common.Services
{
	/// <summary>
	/// Defines a contract for automatic license activation service for silent/minimal UI mode.
	/// </summary>
	public interface IAutomaticLicenseActivationServiceContract
	{
		/// <summary>
		/// Performs automatic license activation using the provided activation ID.
		/// </summary>
		/// <param name="activationId">The activation ID to use for license activation</param>
		/// <param name="isRetry">Indicates whether this is a retry attempt</param>
		/// <returns>A task that represents the asynchronous activation operation</returns>
		Task ActivateAsync(string activationId, bool isRetry = false);
	}
}
