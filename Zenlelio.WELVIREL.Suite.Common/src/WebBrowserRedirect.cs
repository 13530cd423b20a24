namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// A web browser redirect.
/// </summary>
public struct WebBrowserRedirect
{
	/// <summary>
	/// The original Uri that would have been loaded.
	/// </summary>
	public string FromUrl { get; init; }

	/// <summary>
	/// The new Uri that is loaded instead.
	/// </summary>
	public string ToUrl { get; init; }
}
