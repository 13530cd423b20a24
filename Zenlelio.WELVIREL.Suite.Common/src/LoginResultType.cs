namespace Zenlelio.WELVIREL.Suite.Common
{
	/// <summary>
	/// Success is the zero member, so an uninitialized LoginResultType reads as Success. Append new
	/// members to keep existing numeric values.
	/// </summary>
	public enum LoginResultType
	{
		/// <summary>
		/// Signals that the Login Process was successful
		/// </summary>
		Success,
		/// <summary>
		/// Signals that the Token Validation Process failed
		/// </summary>
		ValidationFailed,
		/// <summary>
		/// Signals that the Login Process failed
		/// </summary>
		LoginFailed,
		/// <summary>
		/// Signals that login process failed due to no internet connection
		/// </summary>
		NoInternet,
		/// <summary>
		/// Signals that the Login Process was cancelled by the user
		/// </summary>
		LoginCanceled,
		/// <summary>
		/// Indicates a validation failure due to the security token not yet being valid
		/// </summary>
		ValidationFailedSecurityTokenNotYetValid,
		LoginPermissionDeniedTemporarilyException,
		LoginNoNetworkManagementPermissionException,
		/// <summary>
		/// Indicates that no sign-in configuration is available from the API server
		/// </summary>
		ConfigError,
	}
}
