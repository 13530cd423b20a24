namespace Zenlelio.WELVIREL.Suite.Common.Services
{
	/// <summary>
	/// Extends <see cref="IEnvironmentServiceContract"/>
	/// by providing a refresh of the environment variables.
	/// </summary>
	public interface IEnvironmentServiceContractExt : IEnvironmentServiceContract
	{
		/// <summary>
		/// Refresh environment variables asynchronously
		/// </summary>
		public Task RefreshEnvironmentVariablesAsync();
	}
}
