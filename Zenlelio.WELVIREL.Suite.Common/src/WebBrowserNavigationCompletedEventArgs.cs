using System;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Event args for the NavigationCompleted event.
/// </summary>
public sealed class WebBrowserNavigationCompletedEventArgs: EventArgs
{
	/// <summary>
	/// Gets if the navigation was successful.
	/// </summary>
	public bool Success { get; init; }

	/// <summary>
	/// Gets the error state of the navigation.
	/// </summary>
	public WebErrorState WebErrorStatus { get; init; }
}
